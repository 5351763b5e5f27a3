/*
 * Melee weapon that initializes itself once in Awake and skips all Update work until that has
 * finished.
 */
using UnityEngine;

public class Katana : Arm
{
    public float UseDurability = 0.1f;

    public void Awake()
    {
        Initialized = false;
        Initialize();
    }

    public override void Initialize()
    {
        if (Initialized) return;
        itemType = ItemType.Katana;
        uiType = UIType.AttackArm;
        base.Initialize();
        Initialized = true;
    }

    public override void Update()
    {
        if (!Initialized)
        {
            return;
        }

        base.Update();
    }
}
