/*
 * Lowers the full-screen rendering resolution by a divider picked from the quality setting (Low 4,
 * Middle 3, High 2, Full 1), keeping the original aspect ratio. The choice is then recorded with
 * SettingManager.
 */
using UnityEngine;

public class ResolutionSetting : SettingGroup<ResolutionSetting>
{
    public int OriginWidth;
    public int OriginHeight;

    protected override void Awake()
    {
        base.Awake();
        // The base size is captured once, at Awake, from Setting.
        OriginWidth = Setting.OriginWidth;
        OriginHeight = Setting.OriginHeight;
    }

    public override void Apply()
    {
        float devider = 1f;
        switch (currentSettingType)
        {
            case SettingType.Low:
                devider = 4f;
                break;
            case SettingType.Middle:
                devider = 3f;
                break;
            case SettingType.High:
                devider = 2f;
                break;
            case SettingType.Full:
                devider = 1;
                break;
            default:
                break;
        }

        // The scale factor is the divided width over the original height. For example, 1920x1080
        // at Middle gives 1920/3/1080 ≈ 0.593, which yields 1137x640. Full gives 1.78, which the
        // cap below turns into the native size.
        float ratio = OriginWidth / devider / OriginHeight;
        if (ratio > 1)
            ratio = 1;

        int width = (int) (OriginWidth * ratio);
        int height = (int)(OriginHeight * ratio);
        
        
        Screen.SetResolution(width, height, true, 15);
        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
