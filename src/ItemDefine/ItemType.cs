/// <summary>
/// Shop items in order; their numeric value places each shop panel.
/// </summary>
public enum ItemType
{
    AssaultRifle,
    FlameThrower,
    GolfClub,
    Handgun,
    Katana,
    Revolver,
    RocketLauncher,
    ShotGun,
    Sniper,
    Taser,
    AirPlane,
    Scooter,
    Truck,
    Tank,
}
