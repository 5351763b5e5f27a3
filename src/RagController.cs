/*
 * Switches the character between animation and a physics ragdoll. ToRag spawns the ragdoll prefab
 * posed like the animated skeleton, hides the skinned mesh and disables the CharacterController.
 * Update watches the ragdoll root and calls ToAnim once it has settled. ToAnimCoroutine then moves
 * the character to the ragdoll, blends the ragdoll into a stored pose, destroys it, triggers the
 * matching get-up animation and restores control. ToAnimImmediately does the restore without any
 * blend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RagController : SingletonMonoBehaviour<RagController> {

	/// <summary>
	/// Ragdoll root position at the previous sample and the distance moved since then, used to
	/// detect settling. Both are null until samples exist.
	/// </summary>
	public Vector3? RagBeforeRoot_MPos = null;
	public float? RagBeforeDistance = null;
	public float RagElapsed = 0;

	public bool IsRag = false;
	public bool IsGetUping = false;

	public GameObject RagPref;
	public GameObject RagObj;

	public SkinnedMeshRenderer AnimSkinMeshRenderer;
	public CharacterController cc;
	public Transform Root_M;

	public Transform RagFront;
	public Transform RagBack;

	public Transform RagSpinePos;
	public Transform RagHedPos;

	public Transform RagRoot_M;
	public Transform FFpose;
	public Transform FFposeRoot_M;
	
	public Transform FBpose;
	public Transform FBposeRoot_M;

	public UpdateInterval RagPosInterval = new UpdateInterval(0.1f, 0f);

	public Coroutine c_ToAnimCoroutine = null;

    public void ToRag() {
		// Called before the IsRag guard, so it runs even when already in ragdoll.
		ArmManager.Ins.ThrowEvent();

		if (IsRag) { return; }

		IsRag = true;
		
		RagObj = Instantiate(RagPref, transform);
		RagObj.transform.SetParent(World.Ins.transform);

		RagObj.transform.localPosition = Vector3.zero;
		RagObj.transform.localRotation = Quaternion.identity;

		RagRoot_M = RagObj.transform.FindDeep("Root_M").transform;

		RagFront = RagObj.transform.FindDeep("Front").transform;
		RagBack = RagObj.transform.FindDeep("Back").transform;

		RagSpinePos = RagObj.transform.FindDeep("Root_M").transform;
		RagHedPos = RagObj.transform.FindDeep("HeadEnd_M").transform;

		RagObj.transform.position = transform.position;
		RagObj.transform.rotation = transform.rotation;

		// Copies local pose bone by bone, so the ragdoll starts in the current animated pose
		// before physics takes over.
		CopyTransformRecursively(Root_M, RagRoot_M);
		CameraScript.Ins.SetChaseTransform(RagRoot_M);

		var rigidbodys = RagObj.GetComponentsInChildren<Rigidbody>(true);
		foreach (var rigidbody in rigidbodys) {
			// Each rigidbody gets an impulse in a random direction, with strength between 0 and
			// 10.
			Vector3 dir = Vector3.Normalize( new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) );
			rigidbody.AddForce(dir * (Random.value * 10), ForceMode.Impulse);
		}

		AnimSkinMeshRenderer.enabled = false;

		cc.enabled = false;
	}

	public void ToAnim() {
		if (!IsRag || RagObj == null) { return; }

		IsGetUping = true;

		// Restarting replaces any get-up already in progress, so two blends never run at once.
		if(c_ToAnimCoroutine != null) { StopCoroutine( c_ToAnimCoroutine ); }
		
		CameraScript.Ins.SetChaseTransform(transform);
		c_ToAnimCoroutine = StartCoroutine( ToAnimCoroutine() );
	}

	public void ToAnimImmediately() {
		if (RagObj != null) {
			Destroy(RagObj);
		}
	
		DavidController.Ins.Anim.applyRootMotion = true;

		IsRag = false;
		IsGetUping = false;

		AnimSkinMeshRenderer.enabled = true;

		cc.enabled = true;

		CameraScript.Ins.SetChaseTransform(transform);
	}
	
	IEnumerator ToAnimCoroutine() {
		transform.position = RagSpinePos.position;

		// The character is turned to face along the ragdoll's spine-to-head axis, reversed
		// depending on which side is up. Only the yaw is kept.
		var relativePos = GetRagIsFront() ? transform.position - RagHedPos.position : RagHedPos.position - transform.position;
        Quaternion rotation = Quaternion.LookRotation(relativePos);
   		transform.SetEulerAnglesY( rotation.eulerAngles.y );

		var TargetPoseRoot_M = GetRagIsFront() ? FBposeRoot_M : FFposeRoot_M;

		var rigidbodys = RagObj.GetComponentsInChildren<Rigidbody>(true);
		foreach (var rigidbody in rigidbodys) {
			// Rigidbodies are made kinematic so physics does not fight the pose blend.
			rigidbody.isKinematic = true;
		}

		float lerp = 0;
		while (true) {
			// lerp rises by 1 per second and is also the per-frame blend factor, so bones approach
			// the pose gradually. Once it passes 0.2 (about 12 frames at 60 fps), the pose is
			// snapped exactly.
			lerp = lerp > 1 ? 1 : lerp + Time.deltaTime * 1;

			CopyTransformRecursivelyLerp(TargetPoseRoot_M, RagRoot_M, lerp);
			yield return null;

			if(lerp > 0.2f) {
				CopyTransformRecursivelyLerp(TargetPoseRoot_M, RagRoot_M, 1);
				break;
			}
		}

		DavidController.Ins.Anim.applyRootMotion = false;
		Destroy(RagObj);

		var AnimTrigger = GetRagIsFront() ? "GetUpFB" : "GetUpFF";
		DavidController.Ins.Anim.SetTrigger(AnimTrigger);

		AnimSkinMeshRenderer.enabled = true;

		cc.enabled = true;

		float oneSec = 0f;
		// For one second the yaw eases toward LerpCamera's facing. Root motion stays off until
		// this ends, and then the flags are cleared.
		while ( oneSec < 1 ) {
			oneSec += Time.deltaTime;

			var rot = Quaternion.Lerp(transform.rotation, LerpCamera.Ins.transform.rotation, Time.deltaTime * 2);
			transform.SetEulerAnglesY(rot.eulerAngles.y);

			yield return null;
		}
	

		DavidController.Ins.Anim.applyRootMotion = true;

		IsRag = false;
		IsGetUping = false;
	}

	public bool GetRagIsFront() {
		// True when the Front marker is higher than Back. That choice selects FBpose and GetUpFB;
		// otherwise FFpose and GetUpFF are used.
		return RagFront.position.y > RagBack.position.y ? true : false;
	}

	void Start ()
	{
	}

	void Update ()
	{	
		if(IsRag && !IsGetUping && !DavidController.Ins.Dead) {
			RagElapsed += Time.deltaTime;
		
			if( RagPosInterval.IsTimeHasCome(Time.deltaTime) ) {
				if(RagBeforeRoot_MPos != null) {	
					// Distance moved between the last two samples.
					RagBeforeDistance = Vector3.Distance(RagRoot_M.transform.position, RagBeforeRoot_MPos.Value);
				}
				RagBeforeRoot_MPos = RagRoot_M.transform.position;

				if(RagElapsed > 2) {	
					// A nullable comparison with null is false, so the first sample after entering
					// ragdoll can never trigger ToAnim.
					if(RagBeforeDistance < 0.2f) {
						
						ToAnim();
					}
				}
			}
		} else {
			// Outside an active, unsettled ragdoll, the timer and samples reset, so the next
			// ragdoll starts fresh.
			RagElapsed = 0;
			RagBeforeRoot_MPos = null;
			RagBeforeDistance = null;
		}
	}

	/// <summary>
	/// Blends world position and rotation rather than local values. Children are matched by name
	/// among direct children only, and any unmatched child is skipped along with its subtree.
	/// </summary>
	void CopyTransformRecursivelyLerp(Transform src, Transform dst, float val) {
		dst.position = Vector3.Lerp(dst.position, src.position, val);
		dst.rotation = Quaternion.Lerp(dst.rotation, src.rotation, val);

		foreach ( Transform child in src ) {
			var src_child = child as Transform;
			var dst_child = dst.Find(src_child.name);

			if(dst_child) {
				CopyTransformRecursivelyLerp(src_child, dst_child, val);
			}
		}
	}

	void CopyTransformRecursively(Transform src, Transform dst) {
		dst.localPosition = src.localPosition;
		dst.localRotation = src.localRotation;
		
		foreach ( Transform child in src ) {
			var src_child = child as Transform;
			var dst_child = dst.Find(src_child.name);

			if(dst_child) {
				CopyTransformRecursively(src_child, dst_child);
			}
		}
	}
}
