/*
 * Sets the shadow quality. Low disables shadows; Middle draws all shadows out to 50 at low
 * resolution; High draws them out to 100 at very high resolution. Other values leave shadows
 * unchanged, and the choice is then recorded with SettingManager.
 */
using UnityEngine;

public class ShadowSetting : SettingGroup<ShadowSetting> {
    
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                QualitySettings.shadows = ShadowQuality.Disable;
                break;
            case SettingType.Middle:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowDistance = 50;
                QualitySettings.shadowResolution = ShadowResolution.Low;
                break;
            case SettingType.High:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowDistance = 100;
                QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                break;
            default:
                break;
        }

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
