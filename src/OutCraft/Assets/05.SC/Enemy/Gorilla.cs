/*
 * A ground enemy that wires up its GroundEnemyBehaviour on Awake. When hit, it halts its NavMesh
 * agent and switches the behaviour to chasing and fighting.
 */
using UnityEngine;

public class Gorilla : Enemy
{
    public GroundEnemyBehaviour enemyBehaviour;
    public Coroutine c_Freeze;


    public void Awake()
    {
        // Clearing the flag first makes Awake always run the full setup.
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

        enemyBehaviour = GetComponent<GroundEnemyBehaviour>();

        enemyBehaviour.Initialize(this);

        Initialized = true;
    }

    public override void GotDamage()
    {
        enemyBehaviour.Nma.velocity = Vector3.zero;
        enemyBehaviour.currentBehaviour = BehaviourType.ChaseAndFight;
    }

    public override void Update()
    {
        base.Update();
    }
}
