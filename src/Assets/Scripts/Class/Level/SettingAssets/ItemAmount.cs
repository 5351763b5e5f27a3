/*
 * Sets the item cap from the chosen quality: Low 5, Middle 10, High 20, and any other value keeps
 * the current cap. The choice is then recorded with SettingManager.
 */
using UnityEngine;

public class ItemAmount : SettingGroup<ItemAmount>
{
    /// <summary>
    /// The default of 10 matches Middle until Apply runs.
    /// </summary>
    public int MaxItemAmount = 10;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                MaxItemAmount = 5;
                break;
            case SettingType.Middle:
                MaxItemAmount = 10;
                break;
            case SettingType.High:
                MaxItemAmount = 20;
                break;
            default:
                break;
        }

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
