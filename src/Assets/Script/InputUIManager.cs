/*
 * Slides each on-screen control between a shown and a hidden position so that only the controls
 * for the current play mode stay visible. One frame after SubAwake, DelayInitialize records every
 * control's current localPosition as its shown spot and assigns it a left or right off-screen spot
 * in uiPos. It then applies a layout. ChangeUIType stops the moves still queued in cQ and starts
 * one Moving coroutine per control toward its show or hide target. Moving eases the control there
 * and deactivates it if the target is a hide position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InputUIManager : SingletonMonoBehaviour<InputUIManager> {

	/// <summary>
	/// Each control Transform below is a key in uiPos. All thirteen must be assigned, because
	/// DelayInitialize reads each one's localPosition and every ChangeUIType case looks each one
	/// up.
	/// </summary>
	public Transform Turn;
	public Transform GetOff;
	public Transform Aim;
	public Transform Throw;
	public Transform Attack;
	public Transform Fire;
	public Transform Left;
	public Transform Right;
	public Transform Accel;
	public Transform Back;
	public Transform Stop;
	public Transform Move;
	public Transform TankFire;
	/// <summary>
	/// Set only once uiPos is filled. ChangeUIType checks it before indexing uiPos.
	/// </summary>
	public bool Initialized = false;
	/// <summary>
	/// For each control, holds its transform, its shown position taken from the scene layout, and
	/// its off-screen position.
	/// </summary>
	public Dictionary<Transform, UIPos> uiPos = new Dictionary<Transform, UIPos>();
	/// <summary>
	/// Holds every Moving enumerator started by MoveCorutine so StopAllCoroutine can stop them.
	/// Finished enumerators stay queued until the next call.
	/// </summary>
	private Queue<IEnumerator> cQ = new Queue<IEnumerator>();

	/// <summary>
	/// Moving compares each target with these two values to decide whether to deactivate the
	/// control at the end, so a hidden control is turned off only if its hidePos equals one of
	/// them.
	/// </summary>
	public Vector3 LeftHidePos = new Vector3(-1160f, -740f, 0f);
	public Vector3 RightHidePos = new Vector3(1160f, -740f, 0f);

	public override void SubAwake() {
		StartCoroutine(DelayInitialize(UIType.NoArm));
	}

	/// <summary>
	/// Yields one frame first, so showPos records positions after that frame rather than during
	/// Awake. It then builds every entry and applies layout t.
	/// </summary>
	IEnumerator DelayInitialize(UIType t) {

		yield return 0;

		if (!Initialized) {
			// showPos copies the current localPosition, so each control must sit at its shown spot
			// in the scene when this runs. Aim, Turn, GetOff, Right and Left hide to the left; the
			// rest hide to the right.
			uiPos[Aim] = new UIPos ();
			uiPos [Aim].transform = Aim;
			uiPos [Aim].showPos = Aim.localPosition;
			uiPos [Aim].hidePos = LeftHidePos;

			uiPos [Turn] = new UIPos ();
			uiPos [Turn].transform = Turn;
			uiPos [Turn].showPos = Turn.localPosition;
			uiPos [Turn].hidePos = LeftHidePos;

			uiPos [GetOff] = new UIPos ();
			uiPos [GetOff].transform = GetOff;
			uiPos [GetOff].showPos = GetOff.localPosition;
			uiPos [GetOff].hidePos = LeftHidePos;

			uiPos [Fire] = new UIPos ();
			uiPos [Fire].transform = Fire;
			uiPos [Fire].showPos = Fire.localPosition;
			uiPos [Fire].hidePos = RightHidePos;

			uiPos [Throw] = new UIPos ();
			uiPos [Throw].transform = Throw;
			uiPos [Throw].showPos = Throw.localPosition;
			uiPos [Throw].hidePos = RightHidePos;

			uiPos [Attack] = new UIPos ();
			uiPos [Attack].transform = Attack;
			uiPos [Attack].showPos = Attack.localPosition;
			uiPos [Attack].hidePos = RightHidePos;

			uiPos [Accel] = new UIPos ();
			uiPos [Accel].transform = Accel;
			uiPos [Accel].showPos = Accel.localPosition;
			// Written as a literal, but it equals RightHidePos as initialised, so Moving's
			// equality check still deactivates Accel. Changing RightHidePos alone would not change
			// where Accel goes.
			uiPos [Accel].hidePos = new Vector3(1160f, -740f, 0f);

			uiPos [Back] = new UIPos ();
			uiPos [Back].transform = Back;
			uiPos [Back].showPos = Back.localPosition;
			uiPos [Back].hidePos = RightHidePos;

			uiPos [Stop] = new UIPos ();
			uiPos [Stop].transform = Stop;
			uiPos [Stop].showPos = Stop.localPosition;
			uiPos [Stop].hidePos = RightHidePos;

			uiPos [Move] = new UIPos ();
			uiPos [Move].transform = Move;
			uiPos [Move].showPos = Move.localPosition;
			uiPos [Move].hidePos = RightHidePos;

			uiPos [Right] = new UIPos ();
			uiPos [Right].transform = Right;
			uiPos [Right].showPos = Right.localPosition;
			uiPos [Right].hidePos = LeftHidePos;

			uiPos [Left] = new UIPos ();
			uiPos [Left].transform = Left;
			uiPos [Left].showPos = Left.localPosition;
			uiPos [Left].hidePos = LeftHidePos;



			Initialized = true;


			uiPos [TankFire] = new UIPos ();
			uiPos [TankFire].transform = TankFire;
			uiPos [TankFire].showPos = TankFire.localPosition;
			uiPos [TankFire].hidePos = RightHidePos;

			Initialized = true;
			// Every entry now exists, so the requested layout can be applied.
			ChangeUIType (t);
		}

	}

	/// <summary>
	/// If Initialized is still false here, ChangeUIType starts another DelayInitialize. Whichever
	/// of the two resumes second finds Initialized set and does nothing.
	/// </summary>
	public void Start () {
		InputProxy.Ins.Clear ();
		ChangeUIType (UIType.NoArm);
	}

	public void ChangeUIType( UIType t ){
		
		// Before setup, the requested t is not applied; a DelayInitialize that shows the NoArm
		// layout is started instead.
		if (!Initialized) {
			StartCoroutine (DelayInitialize (UIType.NoArm));
			return;
		}

		// Stops the previous layout's slides so two coroutines never pull the same control toward
		// different targets.
		StopAllCoroutine ();

		// Each case sends every control to showPos (true) or hidePos (false). For example, Car
		// shows GetOff, Accel, Back, Stop, Left and Right, and Tank shows the same plus TankFire.
		// A UIType with no case leaves the controls where they are.
		switch (t) {

		case UIType.NoArm :
			MoveCorutine (uiPos [Turn], true);
			MoveCorutine (uiPos [GetOff], false);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], false);
			MoveCorutine (uiPos [Attack], true);
			MoveCorutine (uiPos [Fire], false);
			MoveCorutine (uiPos [Accel], false);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], false);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], true);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.ThrowArm :
			MoveCorutine (uiPos [Turn], true);
			MoveCorutine (uiPos [GetOff], false);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], true);
			MoveCorutine (uiPos [Attack], true);
			MoveCorutine (uiPos [Fire], false);
			MoveCorutine (uiPos [Accel], false);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], false);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], true);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.AttackArm :
			MoveCorutine (uiPos [Turn], true);
			MoveCorutine (uiPos [GetOff], false);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], true);
			MoveCorutine (uiPos [Attack], true);
			MoveCorutine (uiPos [Fire], false);
			MoveCorutine (uiPos [Accel], false);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], false);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], true);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.FireArm :
			MoveCorutine (uiPos [Turn], true);
			MoveCorutine (uiPos [GetOff], false);
			MoveCorutine (uiPos [Aim], true);
			MoveCorutine (uiPos [Throw], true);
			MoveCorutine (uiPos [Attack], false);
			MoveCorutine (uiPos [Fire], true);
			MoveCorutine (uiPos [Accel], false);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], false);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], true);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.NoAimFireArm :
			MoveCorutine (uiPos [Turn], true);
			MoveCorutine (uiPos [GetOff], false);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], true);
			MoveCorutine (uiPos [Attack], true);
			MoveCorutine (uiPos [Fire], true);
			MoveCorutine (uiPos [Accel], false);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], false);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], true);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.Sniper :
			MoveCorutine (uiPos [Turn], false);
			MoveCorutine (uiPos [GetOff], false);
			MoveCorutine (uiPos [Aim], true);
			MoveCorutine (uiPos [Throw], false);
			MoveCorutine (uiPos [Attack], false);
			MoveCorutine (uiPos [Fire], true);
			MoveCorutine (uiPos [Accel], false);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], false);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], false);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.Car :
			MoveCorutine (uiPos [Turn], false);
			MoveCorutine (uiPos [GetOff], true);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], false);
			MoveCorutine (uiPos [Attack], false);
			MoveCorutine (uiPos [Fire], false);
			MoveCorutine (uiPos [Accel], true);
			MoveCorutine (uiPos [Back], true);
			MoveCorutine (uiPos [Stop], true);
			MoveCorutine (uiPos [Left], true);
			MoveCorutine (uiPos [Right], true);
			MoveCorutine (uiPos [Move], false);
			MoveCorutine (uiPos [TankFire], false);
			break;
		case UIType.Tank :
			MoveCorutine (uiPos [Turn], false);
			MoveCorutine (uiPos [GetOff], true);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], false);
			MoveCorutine (uiPos [Attack], false);
			MoveCorutine (uiPos [Fire], false);
			MoveCorutine (uiPos [Accel], true);
			MoveCorutine (uiPos [Back], true);
			MoveCorutine (uiPos [Stop], true);
			MoveCorutine (uiPos [Left], true);
			MoveCorutine (uiPos [Right], true);
			MoveCorutine (uiPos [Move], false);
			MoveCorutine (uiPos [TankFire], true);
			break;
		case UIType.AirPlane :
			MoveCorutine (uiPos [Turn], false);
			MoveCorutine (uiPos [GetOff], true);
			MoveCorutine (uiPos [Aim], false);
			MoveCorutine (uiPos [Throw], false);
			MoveCorutine (uiPos [Attack], false);
			MoveCorutine (uiPos [Fire], false);
			MoveCorutine (uiPos [Accel], true);
			MoveCorutine (uiPos [Back], false);
			MoveCorutine (uiPos [Stop], true);
			MoveCorutine (uiPos [Left], false);
			MoveCorutine (uiPos [Right], false);
			MoveCorutine (uiPos [Move], true);
			MoveCorutine (uiPos [TankFire], false);
			break;
		}
	}

	/// <summary>
	/// Empties the queue, stopping each enumerator. Stopping by IEnumerator works because the same
	/// instance was passed to StartCoroutine.
	/// </summary>
	public void StopAllCoroutine ()
	{
		while (cQ.Count > 0) {
			IEnumerator c = cQ.Dequeue();
			StopCoroutine(c);
		}
	}

	/// <summary>
	/// Picks the target from show, starts Moving, and keeps that exact enumerator so it can be
	/// stopped later.
	/// </summary>
	public void MoveCorutine(UIPos ui, bool show = false )
	{
		
		Vector3 v = show ? ui.showPos : ui.hidePos;
		IEnumerator c = Moving(ui.transform, v );
		StartCoroutine (c);
		cQ.Enqueue (c);
	}

	void Update () {
	}

	/// <summary>
	/// Activates the control first so one being shown is visible while it slides. lerpT grows by
	/// 2×deltaTime, and each step lerps from the current position, so the motion eases out. At 60
	/// fps lerpT passes 0.98 after about 30 frames (about half a second); it then snaps to 1, and
	/// that step lands exactly on target.
	/// </summary>
	public IEnumerator Moving( Transform t, Vector3 target ) {
		t.gameObject.SetActive (true);

		float lerpT = 0;
		while (true) {
			lerpT += Time.deltaTime * 2;
			if (lerpT > 0.98f) {
				lerpT = 1;
			}
			Vector3 next = Vector3.Lerp (t.localPosition, target, lerpT);
			// Only x and y are replaced; z keeps its current value.
			Vector3 lp = t.localPosition;
			lp.x = next.x;
			lp.y = next.y;

			t.localPosition = lp;
			yield return 0;
			// Checked after the yield, so the final position stays on screen for a frame before a
			// hidden control is deactivated. Unity's Vector3 == compares approximately.
			if (lerpT == 1) {
				if (target == LeftHidePos || target == RightHidePos) {
					t.gameObject.SetActive (false);
				}
				break;
			}
		
		}
	}
}
