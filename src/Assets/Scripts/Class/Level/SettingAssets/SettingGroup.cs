/*
 * SettingToggle pairs a setting value with its UI toggle. SettingGroup is the base for each
 * settings singleton. Initialize reads the stored value from SettingManager, checks the matching
 * toggle, and then runs ValueChanged once so that the subclass's Apply takes effect. ValueChanged
 * receives a setting name, plays the button sound except on that first call, and calls Apply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SettingToggle
{
    public SettingType settingType;
    public Toggle toggle;
}
public class SettingGroup<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
{
    public SettingGroupType settingGroupType;
    public List<SettingToggle> SettingToggles = new List<SettingToggle>();

    public SettingType currentSettingType;

    /// <summary>
    /// ValueChanged does nothing until Initialize sets this flag, so calls made while the toggles
    /// are being set in the loop are ignored.
    /// </summary>
    public bool Initalized;

    /// <summary>
    /// Suppresses the button sound for the initial apply only, so the next change plays it.
    /// </summary>
    public bool first = true;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Initialize()
    {
        if (Initalized)
            return;

        first = true;
        currentSettingType = SettingManager.Ins.GetSetting(settingGroupType);
        foreach (var v in SettingToggles)
        {
            v.toggle.isOn = v.settingType == currentSettingType ? true : false;
        }
        Initalized = true;

        ValueChanged(currentSettingType.ToString());
    }

    public void ValueChanged(string value)
    {
        if (!Initalized)
            return;


        if (first)
            first = false;
        else
            World.Ins.button.Play();

        // The name is matched against the enum names, and a string matching none of them changes
        // nothing and skips Apply.
        if (SettingType.Low.ToString() == value)
        {
            currentSettingType = SettingType.Low;
            Apply();
        }
        else if (SettingType.Middle.ToString() == value)
        {
            currentSettingType = SettingType.Middle;
            Apply();
        }
        else if (SettingType.High.ToString() == value)
        {
            currentSettingType = SettingType.High;
            Apply();
        }
        else if (SettingType.Full.ToString() == value)
        {
            currentSettingType = SettingType.Full;
            Apply();
        }
    }

    /// <summary>
    /// The base does nothing, and each setting subclass overrides this to act on currentSettingType
    /// and record the result.
    /// </summary>
    public virtual void Apply()
    {
        switch (currentSettingType)
        {
            case SettingType.Low:
                break;
            case SettingType.Middle:
                break;
            case SettingType.High:
                break;
            case SettingType.Full:
                break;
            default:
                break;
        }
    }
}
