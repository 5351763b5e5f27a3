/*
 * Steers a shark with physics instead of navigation. Update picks a Target, either a random point
 * 3 to 11 units away or just above the player, and starts attacks in range. FixedUpdate turns the
 * offset to Target into forward, pitch, yaw and roll amounts, and Move applies them as force and
 * torque on the Rigidbody. Initialize must run first; it starts the walk animation and sets
 * chasing. Damage is dealt when the attack animation event reaches AttackEvent.
 */
using UnityEngine;
using UnityEngine.AI;

public class SharkBehaviour : MonoBehaviour {
	
	public BehaviourType currentBehaviour;

	public Enemy enemy;
	public EnemyAnim enemyAnim;
	public bool Initialized;

	public bool Run;

	public Vector3 Target;

	public Rigidbody sharkRigid;
	public float forwardAccerelation;
	public float turnAccerelation;
	public float upDownAccerelation;
	public float rollAccerelation;

	public UpdateInterval RandomWalkInterval = new UpdateInterval(5);
	public UpdateInterval ChaseInterval = new UpdateInterval(1);

	public void Initialize(Enemy _enemy){
		if(Initialized)
			return;

		sharkRigid = GetComponent<Rigidbody> ();
		enemyAnim = GetComponent<EnemyAnim> ();

		enemyAnim.SetAnim (EnemyAnimType.Walk);


		enemy = _enemy;
		currentBehaviour = BehaviourType.ChaseAndFight;

		Initialized = true;		
	}
	
	public void SetBehaviour(BehaviourType newBehaviour){
		currentBehaviour = newBehaviour;
	}

	public void Update(){
		if (!Initialized)
			return;

		if (currentBehaviour == BehaviourType.RandomWalk) {
			if (RandomWalkInterval.IsTimeHasCome (Time.deltaTime)) {
				RandomWalkInterval.interval = 5 + UnityEngine.Random.value;
				RandomWalk ();
			}
		} else if (currentBehaviour == BehaviourType.ChaseAndFight) {
			if (ChaseInterval.IsTimeHasCome (Time.deltaTime)) {
				ChaseInterval.interval = 0.1f + UnityEngine.Random.value *0.1f;
				ChaseAndFight ();

				//EnemyAnimation
				if(!enemyAnim.InHit &&!enemyAnim.InAttack){
					if (DavidController.Ins.currentVehicle== null) {
						if (enemy.DistanceWIthDavid < 1.5f) {
							enemyAnim.SetAnim (EnemyAnimType.Attack);
						}
					} else if (enemy.ContactVehicle == DavidController.Ins.currentVehicle) {
						enemyAnim.SetAnim (EnemyAnimType.Attack);
					}
				}

			}
		}
	}

	void FixedUpdate(){
		if (!Initialized)
			return;

		// Steering is applied only in fixed steps that fall in frames whose count divides by
		// three; other steps are skipped.
		if (Time.frameCount % 3 != 0)
			return;
		
		var toTarget = Target - transform.position;
		
		var distA = toTarget.sqrMagnitude;
		// Thrust grows with the squared distance and is capped at 2. For example, 3 units away
		// gives 9×0.1 = 0.9, and 5 units away gives 2.5, which is clamped to 2.
		forwardAccerelation = Mathf.Clamp(distA*0.1f,0,2);
		
		toTarget.Normalize ();
		
		// Dot products of the unit target direction with right and up give turn and pitch amounts
		// between -1 and 1.
		turnAccerelation = Vector3.Dot(toTarget,transform.right);
		upDownAccerelation = Vector3.Dot(toTarget,transform.up);

		// Upright, roll cancels the tilt of the right vector. Upside down, it takes a value
		// between 1 and 2 in size, signed by which way right tilts. If right.y is exactly 0 there,
		// the previous value is kept.
		if (transform.up.y > 0) {
			rollAccerelation = -transform.right.y;
		} else if (transform.right.y > 0) {
			rollAccerelation = -2 + transform.right.y;
		} else if (transform.right.y < 0) {
			rollAccerelation = 2 - transform.right.y;
		}

		Move ();
	}

	public void Move(){
		if (!sharkRigid)
			return;

		// Gains scale the amounts: up to 240 forward force, 30 for pitch and yaw torque, and 70
		// for roll. Pitch uses -right, so a target above raises the nose.
		sharkRigid.AddForce (transform.forward * forwardAccerelation *120);
		sharkRigid.AddTorque (-transform.right * upDownAccerelation * 30);
		sharkRigid.AddTorque (transform.up * turnAccerelation * 30);
		sharkRigid.AddTorque (transform.forward * rollAccerelation *70);
	}



	public void AttackEvent(){
		if (DavidController.Ins.currentVehicle == null) {
			// The bite reaches a fixed 1.5 units from the player, measured from the shark's own
			// position.
			if (enemy.DistanceWIthDavid < 1.5f) {
				DavidController.Ins.GetDamage (enemy.Power);
			}
		} else {
			
			if (enemy.ContactVehicle == DavidController.Ins.currentVehicle) {
				DavidController.Ins.GetDamage (enemy.Power);
			}
		}
	}



	public void RandomWalk(){
		Run = UnityEngine.Random.value > 0.5f ? true:false;
		// GetAirRandomPoint always returns a value, so .Value cannot throw here.
		Target = GetAirRandomPoint().Value;
	}
	
	
	public void ChaseAndFight(){
		var pos = DavidController.Ins.transform.position;
		// Aims one unit above the player's position.
		pos.y ++;
		Target = pos;
	}	
	
	

	public Vector3? GetAirRandomPoint(){
		
		// The vertical component is never negative, so random targets are level with or above the
		// shark, at 3 to 11 units.
		Vector3 flatDestination = new Vector3(UnityEngine.Random.value -0.5f, UnityEngine.Random.value , UnityEngine.Random.value-0.5f);
		flatDestination.Normalize ();
		flatDestination *= 3 + UnityEngine.Random.value*8f;
		
		Vector3 randPos =transform.position + flatDestination;
		
		return randPos;

	}
	
}
