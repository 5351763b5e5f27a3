/*
 * Drives a ground enemy with a NavMeshAgent in one of two modes, and nothing runs until Initialize
 * supplies its Enemy. RandomWalk sends the agent toward a sampled point at walk speed.
 * ChaseAndFight retargets the player at run speed and starts an attack when the enemy is close or
 * touching the player's vehicle. CheckNma turns the agent off for random walkers that are out of
 * camera and more than 20 units from the player. Every frame, AdjustAnimFromNmaSpeed maps the
 * agent's speed to idle, walk and run in EnemyAnim, and the attack animation event calls
 * AttackEvent to deal damage.
 */
using UnityEngine;
using UnityEngine.AI;

public class GroundEnemyBehaviour : MonoBehaviour {

	public BehaviourType currentBehaviour;
 
	public Enemy enemy;
	public EnemyAnim enemyAnim;
	public NavMeshAgent Nma;
	public bool Initialized;

	public bool Run;

	public float AttackRange = 2;
	public float AttackHitRange = 1.5f;

	public UpdateInterval RandomWalkInterval = new UpdateInterval(1);
	public UpdateInterval ChaseInterval = new UpdateInterval(1);

	public float WalkNmaSpeed = 2;
	public float RunNmaSpeed = 5;

	public bool NmaSleep;

	/// <summary>
	/// Runs only once; an active enemy starts chasing, otherwise currentBehaviour keeps its
	/// inspector value.
	/// </summary>
	public void Initialize(Enemy _enemy){
		if(Initialized)
			return;

		enemyAnim = GetComponent<EnemyAnim> ();
		Nma = GetComponent<NavMeshAgent> ();
		

		enemy = _enemy;
		
		if (enemy.Active) {
			currentBehaviour = BehaviourType.ChaseAndFight;
		}

		Initialized = true;		
	}

	public void SetBehaviour(BehaviourType newBehaviour){
		currentBehaviour = newBehaviour;
	}

	public void Update(){
		if (!Initialized)
			return;


		if (!CheckNma ())
			return;
		
		if (currentBehaviour == BehaviourType.RandomWalk) {
			if (RandomWalkInterval.IsTimeHasCome (Time.deltaTime)) {
				// The first random walk comes after 1 s and later ones every 5 to 6 s.
				RandomWalkInterval.interval = 5 + UnityEngine.Random.value;
				RandomWalk ();
			}
		} else if (currentBehaviour == BehaviourType.ChaseAndFight) {
			if (ChaseInterval.IsTimeHasCome (Time.deltaTime)) {
				// After the first one-second wait, the chase retargets every 0.1 to 0.2 s.
				ChaseInterval.interval = 0.1f + UnityEngine.Random.value * 0.1f;
				ChaseAndFight ();


				//EnemyAnimation
				if (!enemyAnim.InHit && !enemyAnim.InAttack) {
					// On foot, the player is attacked within AttackRange; in a vehicle, only when
					// this enemy touches that same vehicle. Zeroing the velocity halts the agent's
					// current motion as the attack starts.
					if (DavidController.Ins.currentVehicle == null) {
						if (enemy.DistanceWIthDavid < AttackRange) {
							Nma.velocity = Vector3.zero;
							enemyAnim.SetAnim (EnemyAnimType.Attack);
						}
					} else if (enemy.ContactVehicle == DavidController.Ins.currentVehicle) {
						Nma.velocity = Vector3.zero;
						enemyAnim.SetAnim (EnemyAnimType.Attack);
					}
				}
			}
		}



		AdjustAnimFromNmaSpeed ();
	}

	public bool CheckNma(){

		if (currentBehaviour == BehaviourType.RandomWalk) {

			// A random walker stays active if it is visible or within 20 units. On waking from
			// sleep it picks a new destination at once, because its path was cleared when it
			// slept.
			if (enemy.InCamera || enemy.DistanceWIthDavid < 20) {
				Nma.enabled = true;
				if (NmaSleep) {
					RandomWalk ();
				}
				NmaSleep = false;
				return true;
			} else {
				// The path is cleared only on the first sleeping frame, before the agent is
				// disabled.
				if (NmaSleep == false && Nma.hasPath)
					Nma.ResetPath ();

				NmaSleep = true;
				Nma.enabled = false;
				return false;
			}

		} else {
			Nma.enabled = true;
			NmaSleep = false;
			return true;
		}
	}

	
	public void AttackEvent(int id = 0){
		AttackEvent ();
	}




	public void AttackEvent(){
		if (DavidController.Ins.currentVehicle == null) {
			// The hit test uses a point one unit ahead of the enemy, and the player must be within
			// AttackHitRange of that point.
			Vector3 pos = enemy.transform.position + enemy.transform.forward;
			float distanceD = Vector3.Distance (pos, DavidController.Ins.transform.position);
			if (distanceD < AttackHitRange) {
				DavidController.Ins.GetDamage (enemy.Power);
			}
		} else {
			
			if (enemy.ContactVehicle == DavidController.Ins.currentVehicle) {
				DavidController.Ins.GetDamage (enemy.Power);
			}
		}
	}

 
	public void AdjustAnimFromNmaSpeed(){
		float nmaSpeed = Nma.velocity.magnitude;

		// Thresholds stagger around WalkNmaSpeed. With the default of 2, Run drops to Walk below
		// 1.8, Walk goes to Run above 2.2 or to Idle below 0.2, and Idle returns to Walk above
		// 0.1.
		if (enemyAnim.LastEan == EnemyAnimType.Run) {
			if (nmaSpeed < WalkNmaSpeed -0.2f) {
				enemyAnim.SetAnimIfNew (EnemyAnimType.Walk);
			}

		} else if (enemyAnim.LastEan == EnemyAnimType.Walk) {
			if (nmaSpeed > WalkNmaSpeed +0.2f) {
				enemyAnim.SetAnimIfNew (EnemyAnimType.Run);
			} else if (nmaSpeed < 0.2f) {
				enemyAnim.SetAnimIfNew (EnemyAnimType.Idle);
			}
		} else if (enemyAnim.LastEan == EnemyAnimType.Idle) {
			if (nmaSpeed > 0.1f) {
				enemyAnim.SetAnimIfNew (EnemyAnimType.Walk);
			}
		}
	}

	public void RandomWalk(){
		Run = UnityEngine.Random.value > 0.5f ? true:false;
		Vector3? NavRandomPos =  GetNavRandomPoint();

		// A null point (agent off, or no NavMesh within 5 units) keeps the old destination, but
		// the speed is still set to walk.
		if(NavRandomPos!=null){
			Nma.SetDestination(NavRandomPos.Value);
		}
		
		Nma.speed = WalkNmaSpeed;
	}

	
	public void ChaseAndFight(){
		Nma.SetDestination(DavidController.Ins.transform.position);
		Nma.speed = RunNmaSpeed;
	}



	public Vector3? GetNavRandomPoint(){
		if (!Nma.isActiveAndEnabled) {
			return null;
		}

		// Example: the direction (0.3,0,-0.4) normalizes to (0.6,0,-0.8), and a random 0.5 gives a
		// length of 15 and an offset of (9,0,-12). The result is then snapped to the nearest
		// NavMesh point within 5 units.
		Vector3 flatDestination = new Vector3(UnityEngine.Random.value -0.5f, 0, UnityEngine.Random.value -0.5f);
		flatDestination.Normalize ();
		flatDestination *= 5 + UnityEngine.Random.value *20f;
		
		Vector3 randPos =transform.position + flatDestination;
		
		NavMeshHit hit;
		if (NavMesh.SamplePosition(randPos, out hit, 5f, NavMesh.AllAreas))
		{
			return hit.position;
		}else{
			return null;
		}
	}

}
