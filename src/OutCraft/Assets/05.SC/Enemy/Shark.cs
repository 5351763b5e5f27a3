/*
 * A shark enemy that wires up its SharkBehaviour on Awake and switches it to chasing and fighting
 * when hit.
 */
using UnityEngine;

public class Shark : Enemy
{
    public SharkBehaviour sharkBehaviour;
    public Coroutine c_Freeze;

    public void Awake()
    {
        Initialized = false;
        Initialize();
    }

    public override void Initialize()
    {
        if (Initialized)
        {
            return;
        }
        base.Initialize();
        

        sharkBehaviour = GetComponent<SharkBehaviour>();
        // The behaviour's own flag is cleared so its Initialize runs again with this shark.
        sharkBehaviour.Initialized = false;
        sharkBehaviour.Initialize(this);

        Initialized = true;
    }

    public override void GotDamage()
    {
        sharkBehaviour.currentBehaviour = BehaviourType.ChaseAndFight;
    }

    public override void Update()
    {
        base.Update();
    }
}
