/*
 * Relays an animation attack event to the ground enemy behaviour if one is set, otherwise to the
 * shark behaviour.
 */
using UnityEngine;

public class AnimationEventReceiver : MonoBehaviour {

	public GroundEnemyBehaviour enemyBehavioiur;
	public SharkBehaviour sharkBehaviour;

	public void AttackEvent(){
		if(enemyBehavioiur){
			enemyBehavioiur.AttackEvent();
		}else if(sharkBehaviour){
			sharkBehaviour.AttackEvent();
		}
	}
	/// <summary>
	/// The int overload lets an animation event that passes an argument reach the same handler; the
	/// argument is ignored.
	/// </summary>
	public void AttackEvent(int i = 0){
		AttackEvent ();
	}
}
