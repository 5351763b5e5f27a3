/// <summary>
/// The UI layouts a weapon or a vehicle can ask for.
/// </summary>
public enum UIType {
	NoArm,
	ThrowArm,
	AttackArm,
	FireArm,
	NoAimFireArm,
	Sniper,
	Car,
	Tank,
	AirPlane,
}
