/*
 * Sets the camera background. Low clears to a solid color, High draws the skybox, and other values
 * leave it unchanged. The choice is then recorded with SettingManager.
 */
using UnityEngine;

public class SkyBoxSetting : SettingGroup<SkyBoxSetting> {

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                LerpCamera.Ins.thisCamera.clearFlags = CameraClearFlags.Color;
                break;
            case SettingType.High:
                LerpCamera.Ins.thisCamera.clearFlags = CameraClearFlags.Skybox;
                break;
            default:
                break;
        }

        SettingManager.Ins.ChangedSetting(settingGroupType, currentSettingType);
    }
}
