/*
 * Holds the map from each setting group to its chosen level, loaded from save data. On Initialize
 * it starts each setting group that exists in the scene so that group applies its stored value.
 * Groups read their value through GetSetting and write changes back through ChangedSetting, and
 * both call Initialize first if needed. Show slides the settings panel in or out and saves the
 * settings when the panel hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : SingletonMonoBehaviour<SettingManager> {
    public Dictionary<SettingGroupType, SettingType> Settings = new Dictionary<SettingGroupType, SettingType>();
    public bool Initialized;
    
    public Image SettingPanel;
    public Vector3 SettingPanelHidePos;
    public Coroutine c_PanelMove;

    protected override void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (Initialized)
            return;

        // The flag is set before the groups start because each group's Initialize calls
        // GetSetting, which would otherwise re-enter this method.
        Initialized = true;

        // The map is replaced by the save data's own dictionary.
        Settings = SaveDataManager.GetSaveData().Setting;

        // Each group starts only if its singleton exists in the current scene.
        if (CityLodLevel.Ins)
            CityLodLevel.Ins.Initialize();
        if (EnemyLodLevel.Ins)
            EnemyLodLevel.Ins.Initialize();
        if (ResolutionSetting.Ins)
            ResolutionSetting.Ins.Initialize();
        if (SeaSetting.Ins)
            SeaSetting.Ins.Initialize();
        if (ShadowSetting.Ins)
            ShadowSetting.Ins.Initialize();
        if (SkyBoxSetting.Ins)
            SkyBoxSetting.Ins.Initialize();
        if (ItemAmount.Ins)
            ItemAmount.Ins.Initialize();
        if (EnemyAmount.Ins)
            EnemyAmount.Ins.Initialize();
        if (RagSetting.Ins)
            RagSetting.Ins.Initialize();

        SettingPanel.gameObject.SetActive(false);
        // The hide position is the panel's authored spot captured here, and showing the panel
        // moves it to the zero position.
        SettingPanelHidePos = SettingPanel.rectTransform.localPosition;

        Initialized = true;
    }

    public void Show(bool ShowOrHide)
    {
        World.Ins.cursor.Play();
        // The coin count is saved on every open and close.
        SaveDataManager.SaveCoin(CoinHolder.Ins.Value);
        if (c_PanelMove != null)
            StopCoroutine(c_PanelMove);
        c_PanelMove = StartCoroutine(PanelMove(ShowOrHide));
    }

    IEnumerator PanelMove(bool show)
    {
        SettingPanel.gameObject.SetActive(true);
        Vector3 target = show ? Vector3.zero : SettingPanelHidePos;
        float lerpValue = 0;
        while (lerpValue < 1)
        {
            lerpValue += Time.deltaTime * 2.0f;
            lerpValue = lerpValue >= 1 ? 1 : lerpValue;
            // Lerping from the current position with a growing t eases the move out, and at t = 1
            // (about 0.5 s) it snaps to the target.
            SettingPanel.rectTransform.localPosition = Vector3.Lerp(SettingPanel.rectTransform.localPosition, target, lerpValue);
            yield return null;
        }
        if (!show)
        {
            SettingPanel.gameObject.SetActive(false);
            // Settings are written to save data only when the panel closes.
            SaveDataManager.ChangedSetting(Settings);
        }
    }

    public SettingType GetSetting(SettingGroupType sgt)
    {
        if (!Initialized)
            Initialize();

        // A group with no stored value defaults to Low, and that default is stored.
        if (!Settings.ContainsKey(sgt))
            Settings[sgt] = SettingType.Low;

        return Settings[sgt];
    }

    public void ChangedSetting(SettingGroupType sgt, SettingType st)
    {
        if (!Initialized)
            Initialize();

        Settings[sgt] = st;
    }


    void Start()
    {
    }

    void Update()
    {
    }
}
