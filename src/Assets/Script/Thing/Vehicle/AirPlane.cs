/*
 * Airplane vehicle: sets its controller and itemType before base.Initialize reads them, and brakes
 * itself while nobody rides it.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Aeroplane;

public class AirPlane : Vehicle {

	void Start () {
		Initialize ();
	}

	public override void Initialize () {
		if (Initialized) {
			return;
		}
		airController = GetComponent <AeroplaneController> ();
		itemType = ItemType.AirPlane;
		base.Initialize ();
		uiType = UIType.AirPlane;
		Initialized = true;
	}

	public override void Update()
	{
		if (!Initialized) {
			return;
		}

		// AeroplaneController.Move(roll, pitch, yaw, throttle, airBrakes): no steering, throttle
		// -1 and air brakes on while moving faster than 1 unit/s.
		if(SingletonMonoBehaviour<DavidController>.Ins.currentVehicle == null || SingletonMonoBehaviour<DavidController>.Ins.currentVehicle != this ) {
			if (rigid.velocity.magnitude > 1) {
				airController.Move (0, 0, 0, -1, true);
			}
		}
		base.Update ();
	}
}
