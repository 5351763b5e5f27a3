/*
 * Attack and hit callbacks, dispatchable through Unity's ExecuteEvents.
 */
using UnityEngine.EventSystems;

public interface IRecieveMessage : IEventSystemHandler {

	void AttackEnter();

	void AttackExit();

	void HitEnter();

	void HitExit();
}
