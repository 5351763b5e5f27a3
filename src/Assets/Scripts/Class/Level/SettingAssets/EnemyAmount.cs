/*
 * Sets the enemy cap from the chosen quality: Low 10, Middle 20, High 30, and any other value
 * keeps the current cap. The choice is then recorded with SettingManager.
 */
using UnityEngine;

public class EnemyAmount : SettingGroup<EnemyAmount>
{
    /// <summary>
    /// The default of 20 matches Middle until Apply runs.
    /// </summary>
    public int MaxEnemyAmount = 20;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                MaxEnemyAmount = 10;
                break;
            case SettingType.Middle:
                MaxEnemyAmount = 20;
                break;
            case SettingType.High:
                MaxEnemyAmount = 30;
                break;
            default:
                break;
        }

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
