/*
 * Chooses the water object: Low shows the basic water and hides the pro water, and High does the
 * reverse. Other values leave both untouched, and the choice is then recorded with SettingManager.
 */
using UnityEngine;

public class SeaSetting : SettingGroup<SeaSetting> {
    
    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                World.Ins.WaterBasic.SetActive(true);
                World.Ins.WaterPro.SetActive(false);
                break;
            case SettingType.High:
                World.Ins.WaterBasic.SetActive(false);
                World.Ins.WaterPro.SetActive(true);
                break;
            default:
                break;
        }
        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
