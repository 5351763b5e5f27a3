/// <summary>
/// Quality levels, and the setting groups that offer them.
/// </summary>
public enum SettingType
{
    Low,
    Middle,
    High,
    Full,
}

public enum SettingGroupType
{
    Resolution,
    CityLodLevel,
    EnemyLodLevel,
    Sea,
    Shadow,
    Sky,
    EnemyAmount,
    ItemAmount,
    Rag,
}
