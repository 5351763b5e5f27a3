/*
 * Runs a drivable tank that fires rockets. Initialize takes the CarController and builds a fire
 * interval from the tank's item at its saved level. Update advances that interval and brakes the
 * tank when nobody drives it. HoldingFire, once the interval allows, fires one rocket per locked
 * enemy, or one toward the camera target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class Tank : Vehicle {

	public UpdateInterval FireInterval;

	void Start () {
		Initialize ();
	}

	public override void Initialize () {
		// Runs only once; later calls return at once.
		if (Initialized) {
			return;
		}
		carController = GetComponent <CarController> ();
		itemType = ItemType.Tank;
		base.Initialize ();
		// Assigned after base.Initialize, so this value replaces whatever the base call sets.
		uiType = UIType.Tank;
		var item = SingletonMonoBehaviour<ItemDefine>.Ins.GetItemConsiderLevel (itemType, SaveDataManager.GetSaveData ().ItemLevel [itemType]);
		FireInterval = new UpdateInterval (item.Interval, item.Interval);
		Initialized = true;
	}

	public override void Update()
	{
		if (!Initialized) {
			return;
		}
		FireInterval.elapsed += Time.deltaTime;
		// Moves with zero steering and acceleration and both brake arguments at 1, but only when
		// this tank isn't the driven vehicle and moves faster than 1 unit per second.
		if(SingletonMonoBehaviour<DavidController>.Ins.currentVehicle == null || SingletonMonoBehaviour<DavidController>.Ins.currentVehicle != this ) {
			if (rigid.velocity.magnitude > 1) {
				carController.Move (0, 0, 1, 1);
			}
		}
		base.Update ();
	}

	public override void HoldingFire () {
		if (!FireInterval.IsTimeHasCome (0)) {
			return;
		}
		// Muzzle point 2.5 up and 4.5 forward in the tank's own axes.
		Vector3 firePos = transform.position + transform.up * 2.5f + transform.forward * 4.5f;
		Dictionary<string, Enemy> dic = SiteManager.Ins.GetLockedEnemys ();
		// Three locked enemies give three rockets in one call, each aimed at its collider's bounds
		// centre.
		if (dic != null && dic.Count > 0) {
			foreach (KeyValuePair<string, Enemy> item in dic) {
				Fire (firePos, item.Value.GetComponent<Collider> ().bounds.center);
			}
		} else {
			Fire (firePos, LerpCamera.Ins.cameraTarget.position);
		}
	}

	void Fire (Vector3 firePos, Vector3 endPos) {
		var ammo = Instantiate (PrefabManager.Ins.RocketAmmo, firePos, Quaternion.identity);
		ammo.transform.SetParent (World.Ins.transform);
		ammo.GetComponent<TankAmmo> ().SetPower (UsePower);
		ammo.transform.LookAt (endPos);
	}
}
