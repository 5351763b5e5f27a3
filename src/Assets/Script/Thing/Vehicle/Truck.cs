/*
 * Runs a truck that brakes the way the tank does but never fires. Initialize takes its
 * CarController and sets the Car UI, and Update brakes it while another vehicle or none is driven
 * and it moves faster than 1.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class Truck : Vehicle {

	void Start () {
		Initialize ();
	}

	public override void Initialize () {
		if (Initialized) {
			return;
		}
		carController = GetComponent <CarController> ();
		itemType = ItemType.Truck;
		base.Initialize ();
		uiType = UIType.Car;
		Initialized = true;
	}

	public override void Update()
	{
		if (!Initialized) {
			return;
		}
		if(SingletonMonoBehaviour<DavidController>.Ins.currentVehicle == null || SingletonMonoBehaviour<DavidController>.Ins.currentVehicle != this ) {
			if (rigid.velocity.magnitude > 1) {
				carController.Move (0, 0, 1, 1);
			}
		}
		base.Update ();
	}
}
