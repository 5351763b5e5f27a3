/*
 * Copies the chosen Low, Middle or High value into RagSettingQuality, while Full leaves it
 * unchanged. The choice is then recorded with SettingManager.
 */
using UnityEngine;

public class RagSetting : SettingGroup<RagSetting>
{
    /// <summary>
    /// Stays Middle until Apply runs, and other code reads this field rather than
    /// currentSettingType.
    /// </summary>
    public SettingType RagSettingQuality = SettingType.Middle;
    
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                RagSettingQuality = SettingType.Low;
                break;
            case SettingType.Middle:
                RagSettingQuality = SettingType.Middle;
                break;
            case SettingType.High:
                RagSettingQuality = SettingType.High;
                break;
            default:
                break;
        }

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
