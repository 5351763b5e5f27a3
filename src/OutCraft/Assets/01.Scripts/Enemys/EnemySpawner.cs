/*
 * On each tick of its interval timer, the spawner culls enemies and, if below the cap, spawns one
 * near David. The farthest enemy is dropped when it is beyond 70 units, and again when the count
 * exceeds MaxEnemyAmount. A new enemy's type and level come from David's distance from the world
 * origin, and it is placed on the NavMesh.
 */
using UnityEngine;

public class EnemySpawner : SingletonMonoBehaviour<EnemySpawner>
{
    public bool Initialized;

    public UpdateInterval ui = new UpdateInterval(1, 0);

    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }

    public void Initialize()
    {
        if (Initialized)
        {
            return;
        }

        Initialized = true;
    }

    private void Update()
    {
        if (!ui.IsTimeHasCome(Time.deltaTime))
        {
            return;
        }

        var farEnemy = SingletonMonoBehaviour<EnemyManager>.Ins.GetFarestEnmey();
        if (farEnemy != null && farEnemy.DistanceWIthDavid > 70)
        {
            farEnemy.RemoveEnemy();
        }

        // Only one enemy is removed here per tick, so a large excess drains one per interval.
        if (SingletonMonoBehaviour<EnemyManager>.Ins.Enemys.Count > SingletonMonoBehaviour<EnemyAmount>.Ins.MaxEnemyAmount)
        {
            SingletonMonoBehaviour<EnemyManager>.Ins.GetFarestEnmey().RemoveEnemy();
        }

        if (SingletonMonoBehaviour<EnemyManager>.Ins.Enemys.Count >= SingletonMonoBehaviour<EnemyAmount>.Ins.MaxEnemyAmount)
        {
            return;
        }

        var spawnPoint = GetSpawnPoint();
        if (!spawnPoint.HasValue)
        {
            return;
        }

        // Distance from the origin, not from the spawn point, decides the enemy tier.
        float distance = SingletonMonoBehaviour<DavidController>.Ins.transform.position.magnitude;
        Enemy enemy = SingletonMonoBehaviour<EnemyDefine>.Ins.CreateValidEnemy(distance);
        UnityEngine.AI.NavMeshAgent nma = enemy.GetComponent<UnityEngine.AI.NavMeshAgent>();
        enemy.transform.position = spawnPoint.Value;
        // The agent is switched off while the transform moves and back on afterwards, so it
        // re-attaches at the spawn point.
        if (nma != null)
        {
            nma.enabled = false;
            enemy.transform.position = spawnPoint.Value;
            nma.enabled = true;
        }

        if (enemy.enemyType == EnemyType.Shark)
        {
            // Sharks are raised to a height between 5 and 25.
            enemy.transform.SetPositionY(5 + UnityEngine.Random.value * 20);
        }

        enemy.transform.SetParent(SingletonMonoBehaviour<Enemys>.Ins.transform);
    }

    public Vector3? GetSpawnPoint()
    {
        // Picks a random horizontal direction and a radius of 45 to 65 units from David, then
        // snaps to the NavMesh within 5 units. Returns null if no NavMesh point is found there.
        Vector3 direction = Vector3.Normalize(new Vector3(UnityEngine.Random.value - 0.5f, 0, UnityEngine.Random.value - 0.5f));
        direction *= 45 + UnityEngine.Random.value * 20;
        Vector3 goal = SingletonMonoBehaviour<DavidController>.Ins.transform.position + direction;
        UnityEngine.AI.NavMeshHit mesh;
        if (UnityEngine.AI.NavMesh.SamplePosition(goal, out mesh, 5, UnityEngine.AI.NavMesh.AllAreas))
        {
            return mesh.position;
        }

        return null;
    }  
}
