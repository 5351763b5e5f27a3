/*
 * Holds the base stats and prefab of each enemy type and builds enemies from them. Define fills
 * the stats table once, guarded by Initialized, and the lookup methods call Initialize themselves
 * so they work even before Awake. CreateValidEnemy turns a distance into a rank and picks a random
 * type whose rank is unlocked. CreateEnemy instantiates that type's prefab, initializes it and
 * applies the level, which raises stats through compounding per-level growth.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyPerformance
{
    public float Power { get; set; }
    public float Durability { get; set; }
    public float Coin { get; set; }
    public float Rank { get; set; }
    public bool Active { get; set; }
}

public class EnemyDefine : SingletonMonoBehaviour<EnemyDefine>
{
    public GameObject Cheetah;
    public GameObject Giraffe;
    public GameObject Gorilla;
    public GameObject Hyena;
    public GameObject Robo;
    public GameObject Creature;
    public GameObject Monster;
    public GameObject Man;
    public GameObject Trex;
    public GameObject Shark;

    public Dictionary<EnemyType, EnemyPerformance> EnemyDics;
    public bool Initialized;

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
        Define();
        Initialized = true;
    }

    /// <summary>
    /// Rank is the tier at which a type becomes available. Giraffe and Hyena are rank 0, so at
    /// least two types are eligible for any non-negative distance.
    /// </summary>
    public void Define()
    {
        EnemyDics = new Dictionary<EnemyType, EnemyPerformance>();
        EnemyDics[EnemyType.Cheetah] = new EnemyPerformance() { Power = 15, Durability = 100, Coin = 100, Rank = 2, Active = true };
        EnemyDics[EnemyType.Giraffe] = new EnemyPerformance() { Power = 20, Durability = 150, Coin = 150, Rank = 0, Active = false };
        EnemyDics[EnemyType.Gorilla] = new EnemyPerformance() { Power = 30, Durability = 300, Coin = 300, Rank = 1, Active = true };
        EnemyDics[EnemyType.Hyena] = new EnemyPerformance() { Power = 10, Durability = 100, Coin = 100, Rank = 0, Active = false };
        EnemyDics[EnemyType.Robo] = new EnemyPerformance() { Power = 15, Durability = 2000, Coin = 2000, Rank = 4, Active = false };
        EnemyDics[EnemyType.Creature] = new EnemyPerformance() { Power = 20, Durability = 500, Coin = 500, Rank = 6, Active = true };
        EnemyDics[EnemyType.Monster] = new EnemyPerformance() { Power = 100, Durability = 4000, Coin = 4000, Rank = 7, Active = false };
        EnemyDics[EnemyType.Man] = new EnemyPerformance() { Power = 30, Durability = 200, Coin = 200, Rank = 1, Active = false };
        EnemyDics[EnemyType.Trex] = new EnemyPerformance() { Power = 60, Durability = 1000, Coin = 1000, Rank = 5, Active = true };
        EnemyDics[EnemyType.Shark] = new EnemyPerformance() { Power = 20, Durability = 200, Coin = 200, Rank = 3, Active = true };
    }

    public Enemy CreateValidEnemy(float distance)
    {
        // Every 50 units of distance unlocks one rank, and the level is how far the rank exceeds
        // the type's own rank, plus one. Example: distance 120 gives rank 2; if Gorilla (rank 1)
        // is picked, the level is 2 - 1 + 1 = 2.
        int rank = Mathf.FloorToInt(distance / 50);
        var validEnemy = EnemyDics.Where(o => o.Value.Rank <= rank).ToDictionary(k => k.Key, v => v.Value);
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count - 1.
        var createEnemy = validEnemy.ElementAt(UnityEngine.Random.Range(0, validEnemy.Count()));
        int level = rank - (int)createEnemy.Value.Rank + 1;

        return CreateEnemy(createEnemy.Key, level);
    }

    public Enemy CreateEnemy(EnemyType enemyType, int level)
    {
        EnemyPerformance epc = GetEnemyConsiderLevel(enemyType, level);
        GameObject prefab = GetPrefab(enemyType);
        Enemy enemy = Instantiate(prefab).GetComponent<Enemy>();
        enemy.Initialize();
        enemy.SetLevel(level);
        return enemy;
    }

    public EnemyPerformance GetEnemyConsiderLevel(EnemyType enemyType, int level)
    {
        //레벨에 따른 특질 계산
        Initialize();
        EnemyPerformance epc = new EnemyPerformance() { Power = EnemyDics[enemyType].Power, Durability = EnemyDics[enemyType].Durability, Coin = EnemyDics[enemyType].Coin, Active = EnemyDics[enemyType].Active };
        // Growth compounds for each level above 1: Power and Durability gain 10% and Coin gains
        // 20%. A level 3 Gorilla gets Power 30 → 33 → 36.3, Durability 363 and Coin 432. Level 1
        // or below keeps the base values.
        for (int i = 1; i < level; ++i)
        {
            epc.Power += epc.Power * 0.1f;
            epc.Durability += epc.Durability * 0.1f;
            epc.Coin += epc.Coin * 0.2f;
        }
        return epc;
    }

    public GameObject GetPrefab(EnemyType enemyType)
    {
        Initialize();
        // Any type not matched falls back to the Shark prefab.
        return enemyType == EnemyType.Cheetah ? Cheetah : enemyType == EnemyType.Giraffe ? Giraffe : enemyType == EnemyType.Gorilla ? Gorilla : enemyType == EnemyType.Hyena ? Hyena :
                enemyType == EnemyType.Robo ? Robo : enemyType == EnemyType.Creature ? Creature : enemyType == EnemyType.Monster ? Monster : enemyType == EnemyType.Man ? Man :
                enemyType == EnemyType.Trex ? Trex : enemyType == EnemyType.Shark ? Shark : Shark;
    }
}
