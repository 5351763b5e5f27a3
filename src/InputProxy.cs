/*
 * Collects button and stick state from UI callbacks and forwards it to the arm, animator, camera
 * and vehicle singletons. Press and release calls set the Holding flags and trigger one-shot
 * reactions. Update then runs the held actions and integrates steering every frame.
 */
using UnityEngine.Assertions;
using UnityEngine;

public class InputProxy : SingletonMonoBehaviour<InputProxy>
{
	/// <summary>
	/// References to the drag sticks, kept here so other code can read their currentDir.
	/// </summary>
	public MoveInput moveInput;
	public RotateInput rotateInput;
	public UseInput aimInput;
	public UseInput throwInput;
	public bool HoldingAccel = false;
	public bool HoldingBrake = false;
	public bool HoldingStop = false;

	public bool HandlingLeft = false;
	public bool HandlingRight = false;
	public float HandlingValue = 0;

	public bool HoldingAim = false;
	public bool HoldingFire = false;
	public bool HoldingThrow = false;
	public bool HoldingAttack = false;
	
	/// <summary>
	/// Releases fire, aim, attack, steering and pedals through the same setters, so each one's side
	/// effects also run.
	/// </summary>
	public void Clear() {
		InputFire(false);
		InputAim(false);
		InputAttack(false);

		InputHandlingLeft(false);
		InputHandlingRight(false);

		InputAccel(false);
		InputBrake(false);
		InputStop(false);
	}

	/// <summary>
	/// The flag is recorded even while in a vehicle. There, firing goes through HoldingProcess each
	/// frame instead of to the arm.
	/// </summary>
	public void InputFire(bool value) {
		HoldingFire = value;

		if(DavidController.Ins.currentVehicle) {
			return;
		}

		if(ArmManager.Ins.currentArm) {
			ArmManager.Ins.currentArm.InputFire(value);
		}
	}

	public void InputThrow(bool value) {
		HoldingThrow = value;
		// Pressing calls OnThrow and turns off SniperMask's show-only mode. Releasing calls Throw.
		if(value) {
			ArmManager.Ins.OnThrow();
			SniperMask.Ins.SetShowOnlyD(false);
		} else {
			ArmManager.Ins.Throw();
		}
	}

	public void InputAim(bool value) {
		HoldingAim = value;
		if(ArmManager.Ins.currentArm) {
			ArmManager.Ins.currentArm.InputAim(value);
		}
	}

	public void InputAttack(bool value) {
		HoldingAttack = value;
		
		// With an arm equipped, the aim layer weight drops to zero and Hit is set; with no arm,
		// Kick is set. Releasing clears both bools.
		if(value) {
			var AimLayerIndex = DavidController.Ins.Anim.GetLayerIndex("Aim Layer");
			if(ArmManager.Ins.currentArm != null) {
				DavidController.Ins.Anim.SetLayerWeight(AimLayerIndex, 0);
				DavidController.Ins.Anim.SetBool("Hit", true);
				
				ArmManager.Ins.currentArm.InputAttack(true);
			} else {
				DavidController.Ins.Anim.SetBool("Kick", true);
			}
		} else {
			DavidController.Ins.Anim.SetBool("Hit", false);
			DavidController.Ins.Anim.SetBool("Kick", false);
		}
	}

	public void Turn() {
		CameraScript.Ins.Turn();
	}

	public void InputHandlingLeft(bool value) {
		HandlingLeft = value;
	}
	public void InputHandlingRight(bool value) {
		HandlingRight = value;
	}

	public void InputAccel(bool value) {
		HoldingAccel = value;
	}
	public void InputBrake(bool value) {
		HoldingBrake = value;
	}
	public void InputStop(bool value) {
		HoldingStop = value;
	}

	public void GetOff() {
		DavidController.Ins.SetVehicle(null);
	}

	public void Update() {
		HoldingProcess();
		HandlingProcess();
	}

	public void HoldingProcess() {
		// Vehicle fire takes precedence over everything else. Otherwise each held action goes to
		// the current arm, and a held attack with no arm goes to ArmManager itself.
		if(HoldingFire && DavidController.Ins.currentVehicle != null) {
			DavidController.Ins.currentVehicle.HoldingFire();
		} else {
			if(HoldingAim && ArmManager.Ins.currentArm != null) {
				ArmManager.Ins.currentArm.HoldingAim();
			}

			if(HoldingFire && ArmManager.Ins.currentArm != null) {
				ArmManager.Ins.currentArm.HoldingFire();
			}

			if(HoldingAttack && ArmManager.Ins.currentArm != null) {
				ArmManager.Ins.currentArm.HoldingAttack();
			}

			if(HoldingAttack && ArmManager.Ins.currentArm == null) {
				ArmManager.Ins.HoldingAttack();
			}
		}
	}

	public void HandlingProcess() {
		if(DavidController.Ins.currentVehicle != null) {
			// Steering moves 2 per second, so holding right for 0.5 s from 0 reaches 1, and the
			// value is clamped to ±1. With neither side held, it decays toward 0 each frame.
			// Holding both sides cancels out, and no decay is applied.
			HandlingValue += HandlingRight ? Time.deltaTime * 2 : 0;
			HandlingValue -= HandlingLeft ? Time.deltaTime * 2 : 0;
			HandlingValue = Mathf.Clamp(HandlingValue, -1, 1);

			if(!HandlingRight && !HandlingLeft) {
				HandlingValue = Mathf.Lerp(HandlingValue, 0, Time.deltaTime * 2);
			}
		}
	}
}

/// <summary>
/// Plain holder pairing a Transform with two positions.
/// </summary>
public class UIPos {
	public Transform transform { get; set; }
	public Vector3 showPos { get; set; }
	public Vector3 hidePos { get; set; }
}
