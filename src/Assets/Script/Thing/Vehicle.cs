/*
 * Base for rideable vehicles. Initialize registers the vehicle with ItemManager, reads the saved
 * level for itemType, and applies that level's stats to whichever controller is present. Update
 * despawns the vehicle when it is far away and unridden. The trigger callbacks mark enemies in
 * contact and damage them on fast impacts.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Vehicles.Car;

public class Vehicle : Thing {

	public ItemType itemType;
	public UIType uiType;
	public Transform LetGoPos;
	public GameObject RidingDavid;

	public CarController carController;
	public AeroplaneController airController;
	public Transform CameraPos;

	public Rigidbody rigid;
	public float VehiclePower;
	public SiteInfo VehicleSite;
	public float UsePower;

	public UpdateInterval RemoveInterval = new UpdateInterval ( 1, 0 );

	/// <summary>
	/// Callers must set itemType, and airController for planes, before this runs, because the level
	/// lookup and the controller branch depend on them. carController is always reassigned from
	/// GetComponent.
	/// </summary>
	public override void Initialize () {
		carController = GetComponent<CarController>();
		SingletonMonoBehaviour<ItemManager>.Ins.AddVehicle (this);

		var level = SaveDataManager.GetSaveData().ItemLevel [itemType];
		var item = SingletonMonoBehaviour<ItemDefine>.Ins.GetItemConsiderLevel (itemType, level);
		nameLevel = level.ToString ();

		base.Initialize ();
		VehiclePower = item.VehiclePower;

		if (carController != null) {
			carController.m_Topspeed = VehiclePower;
			// For example, VehiclePower 30 gives top speed 30 and torque 360.
			carController.m_FullTorqueOverAllWheels = VehiclePower * 12;
			UsePower = item.Power;
			VehicleSite = new SiteInfo (new Vector2(item.AimX, item.AimY), item.Range, (int)item.LockOn);
		} else if(airController != null) {
			airController.m_MaxEnginePower = VehiclePower * 0.1f;
			UsePower = item.Power;
		}
		langText.suf = " Lv" + nameLevel;
		langText.ChangeLang ();
	}

	public override void Update () {
		base.Update ();
		// RemoveInterval gates the check. When it fires, a vehicle more than 100 units from David
		// that is not his current vehicle is unregistered and destroyed.
		if (RemoveInterval.IsTimeHasCome (Time.deltaTime) && DistanceWIthDavid > 100f && SingletonMonoBehaviour<DavidController>.Ins.currentVehicle != this) {
			SingletonMonoBehaviour<ItemManager>.Ins.RemoveVehicle ( this );
			Destroy (gameObject);
		}
	}

	public override void TapThis()
	{
		SingletonMonoBehaviour<DavidController>.Ins.SetVehicle(this);
	}

	public virtual void HoldingFire() {
	}

	public void OnTriggerEnter ( Collider other ) {
		var op = other.GetComponent<Enemy> ();
		if (op != null) {
			op.ContactVehicle = this;
			op.OriginName = "On";
			op.ChangeDurability( 1f );
			// Above 7 units/s the enemy takes VehiclePower damage with a force of 50 along the
			// vehicle-to-enemy direction. Slower contact stops the vehicle dead.
			if (rigid.velocity.magnitude > 7) {
				Vector3 v = op.transform.position - transform.position;
				v.Normalize ();
				op.GetDamage (VehiclePower, v * 50);
			} else {
				rigid.velocity = Vector3.zero;
				rigid.angularVelocity = Vector3.zero;
			}
		}
	}

	public void OnTriggerExit ( Collider other ) {
		var op = other.GetComponent<Enemy> ();
		if (op != null) {
			op.ContactVehicle = null;
			op.OriginName = "Off";
			op.ChangeDurability( 1f );
		}
	}

}
