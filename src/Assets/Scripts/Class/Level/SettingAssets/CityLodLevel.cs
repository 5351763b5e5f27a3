/*
 * Maps the city detail setting onto You.Ins.LowPerformance: Low sets it, High clears it, and other
 * values leave it as is. The choice is then recorded with SettingManager.
 */
using UnityEngine;

public class CityLodLevel : SettingGroup<CityLodLevel> {
    
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                You.Ins.LowPerformance = true;
                break;
            case SettingType.High:
                You.Ins.LowPerformance = false;
                break;
            default:
                break;
        }

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
