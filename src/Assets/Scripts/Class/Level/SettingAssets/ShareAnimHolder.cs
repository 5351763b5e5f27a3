/*
 * Keeps a registry of ShareAnim objects by enemy type and animation type. Initialize creates an
 * inner dictionary for every EnemyType value, so the outer lookup in RegisterCommonAnim and
 * GetMesh always finds a key. Both methods initialize lazily, so a ShareAnim that wakes before
 * this holder can still register.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShareAnimHolder : SingletonMonoBehaviour<ShareAnimHolder>
{
    public Dictionary<EnemyType, Dictionary<EnemyAnimType, ShareAnim>> ShareAnims;
    public bool Initialized;

    protected override void Awake()
    {
        Initialize();
        base.Awake();
    }

    public void Initialize()
    {
        if (Initialized)
            return;

        ShareAnims =
            new Dictionary<EnemyType, Dictionary<EnemyAnimType, ShareAnim>>();

        foreach (EnemyType v in Enum.GetValues(typeof(EnemyType)))
        {
            ShareAnims[v] = new Dictionary<EnemyAnimType, ShareAnim>();
        }
        
        Initialized = true;
    }

    public void RegisterCommonAnim(EnemyType enemyType, EnemyAnimType enemyAnimType, ShareAnim shareAnim)
    {
        if (!Initialized)
            Initialize();

        // A later registration for the same pair replaces the earlier one.
        ShareAnims[enemyType][enemyAnimType] = shareAnim;
    }

    void Update()
    {
    }

    public Mesh GetMesh(EnemyType enemyType, EnemyAnimType enemyAnimType)
    {
        if (!Initialized)
            Initialize();

        // The result is null when no animation is registered for the pair; otherwise
        // ShareAnim.GetMesh runs, and it also returns null on its wake-up call.
        if (ShareAnims[enemyType].ContainsKey(enemyAnimType))
            return ShareAnims[enemyType][enemyAnimType].GetMesh();

        return null;
    }
}
