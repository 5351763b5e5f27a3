using UnityEngine;
using UnityEngine.EventSystems;

public class SMB_Hit : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ExecuteEvents.Execute<IRecieveMessage>(animator.gameObject.transform.parent.gameObject, null, (recieveTarget, y) => recieveTarget.HitEnter());
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ExecuteEvents.Execute<IRecieveMessage>(animator.gameObject.transform.parent.gameObject, null, (recieveTarget, y) => recieveTarget.HitExit());
    }
}
