/// <summary>
/// Enemy equals Null (0); Arm is 1 and Vehicle 2.
/// </summary>
public enum ThingType
{
    Null,
    Enemy = Null,
    Arm,
    Vehicle,
}
