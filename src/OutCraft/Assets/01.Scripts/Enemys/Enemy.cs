/*
 * Base for spawned enemies. It takes level-scaled stats from EnemyDefine and registers itself with
 * EnemyManager on Initialize. A hit spawns blood and a floating damage number and plays the hit
 * animation. When durability runs out, Die swaps the animated model for an impulse-driven ragdoll,
 * drops a coin on the info canvas and unregisters the enemy from ThingManager and EnemyManager.
 * Subclasses react to hits through GotDamage.
 */
using System;
using UnityEngine;

public abstract class Enemy : Thing
{
    public float Power;
    public float Coin;
    public EnemyType enemyType;
    public bool Active;

    public EnemyAnim enemyAnim;

    public bool Dead;

    public GameObject RagBody;
    public Transform RagCopyFrom;
    public Transform RagCopyTo;

    public Vehicle ContactVehicle;

    /// <summary>
    /// Overwrites Power, Durability, MaxDurability, Coin and Active with EnemyDefine's values for
    /// this type and level, so a later call also resets any damage taken. The label gets a suffix
    /// such as " Lv3".
    /// </summary>
    public void SetLevel(int level)
    {
        var epc = SingletonMonoBehaviour<EnemyDefine>.Ins.GetEnemyConsiderLevel(enemyType, level);
        Power = epc.Power;
        Durability = epc.Durability;
        MaxDurability = epc.Durability;
        Coin = epc.Coin;
        Active = epc.Active;

        nameLevel = level.ToString();
        langText.suf = " Lv" + nameLevel;
        langText.ChangeLang();
    }

    public override void Initialize()
    {
        base.Initialize();
        enemyAnim = GetComponent<EnemyAnim>();
        ReachRay = false;

        // Keyed by ThingId; a later enemy with the same id replaces the entry.
        SingletonMonoBehaviour<EnemyManager>.Ins.AddEnemy(this);
    }
    public override void Update()
    {
        base.Update();
    }

    public void SetContactVehicle (Vehicle v)
    {
        ContactVehicle = v;
    }

    void OnParticleCollision(GameObject other)
    {
        Debug.Log(other.name);
    }

    /// <summary>
    /// Does nothing once Dead is set. Die runs before GotDamage and the damage number, so a killing
    /// blow still shows its number and still calls the subclass hook.
    /// </summary>
    public void GetDamage(float value, Vector3? force = null)
    {
        if (Dead)
        {
            return;
        }
        // Blood appears about one unit above the enemy's position, jittered by up to half a unit
        // on each axis.
        Vector3 pos = transform.position;
        pos.y += 1;
        float offset = UnityEngine.Random.value - 0.5f;
        pos.x += UnityEngine.Random.value - 0.5f;
        pos.y += offset;
        pos.z += UnityEngine.Random.value - 0.5f;
        GameObject bloodEffect = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.Blood, pos, Quaternion.identity);
        enemyAnim.SetAnim(EnemyAnimType.Hit);
        if (ChangeDurability(-value))
        {
            Die(force);
        }

        GotDamage();

        DamageText damageText = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.DamageText).GetComponent<DamageText>();
        Vector3 damagepos = transform.position;
        damagepos += new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f + 1, UnityEngine.Random.value - 0.5f);
        damageText.Initialize(value, DamageText.BlueDamage, damagepos);
    }

    public virtual void GotDamage()
    {

    }

    /// <summary>
    /// Dead is set before anything else, so a second call returns early and drops no second coin.
    /// </summary>
    public void Die(Vector3? force = null)
    {
        if (Dead)
        {
            return;
        }
        Dead = true;

        ToRagDoll(force);

        Coin coin = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.Coin).GetComponent<Coin>();
        coin.Initialize((int)Coin, SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.WorldToScreenPoint(transform.position));
        // SetParent keeps world scale by default, so the scale is reset to one to fit the canvas.
        coin.transform.SetParent(SingletonMonoBehaviour<InfoCanvas>.Ins.transform);
        coin.transform.localScale = Vector3.one;

        RemoveEnemy();
    }

    /// <summary>
    /// The ragdoll is detached under World and posed like the animated model, whose renderers are
    /// then hidden. With a force, each body gets that force times a random factor in [0, 2).
    /// Without one, each is pushed away from David with a random impulse of up to 10.
    /// </summary>
    public void ToRagDoll(Vector3? force = null)
    {
        RagBody.SetActive(true);
        RagBody.transform.SetParent(SingletonMonoBehaviour<World>.Ins.transform);

        CopyTransformRecursively(RagCopyFrom, RagCopyTo);

        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
        if (mrs != null && mrs.Length > 0)
        {
            for (int i = 0; i < mrs.Length; ++i)
            {
                mrs[i].enabled = false;
            }
        }

        SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (smrs != null && smrs.Length > 0)
        {
            for (int i = 0; i < smrs.Length; ++i)
            {
                smrs[i].enabled = false;
            }
        }

        if (force != null)
        {
            Rigidbody[] rbs = RagBody.GetComponentsInChildren<Rigidbody>(true);
            foreach (Rigidbody rb in rbs)
            {
                rb.AddForce((Vector3)force * (UnityEngine.Random.value * 2), ForceMode.Impulse);
            }
        }
        else
        {
            Vector3 dir = transform.position - SingletonMonoBehaviour<DavidController>.Ins.transform.position;
            Rigidbody[] rbs = RagBody.GetComponentsInChildren<Rigidbody>(true);
            foreach (Rigidbody rb in rbs)
            {
                rb.AddForce(Vector3.Normalize(dir) * (UnityEngine.Random.value * 10), ForceMode.Impulse);
            }
        }
    }

    public void RemoveEnemy()
    {
        SingletonMonoBehaviour<ThingManager>.Ins.RemoveThing(this);
        SingletonMonoBehaviour<EnemyManager>.Ins.RemoveEnemy(this);
    }

    /// <summary>
    /// Copies local position and rotation, then descends into children matched by name among dst's
    /// direct children; source children with no namesake are skipped with their subtrees.
    /// </summary>
    void CopyTransformRecursively(Transform src, Transform dst)
    {
        dst.localPosition = src.localPosition;
        dst.localRotation = src.localRotation;
        foreach (Transform srcChild in src)
        {
            Transform child = srcChild as Transform;
            Transform dstChild = dst.Find(child.name);
            if (dstChild)
            {
                CopyTransformRecursively(child, dstChild);
            }
        }
    }

    public void LockOn()
    {
        enemyAnim.LockOn();
    }

    public void LockOut()
    {
        enemyAnim.LockOut();
    }
}
