/*
 * Handles one shop entry for a single ItemType. Initialize loads the saved level and asks
 * ItemDefine for stats at that level, then SetUI fills the texts, icon and panel colour. Update
 * keeps the button label tied to the coin total. TapButton buys the next level, saves the level
 * and coins, and flashes the panel; TapPanel spawns an owned item near DavidController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 一つ一つのパネル
/// 
/// </summary>
public class ItemPanel : MonoBehaviour
{
    public Image PanelImage;
    /// <summary>
    /// Holds the stats at the saved level; its Price is what the next purchase costs.
    /// </summary>
    public Item item;
    public bool Initialized;
    public ItemType itemType;
    public Text LevelText;
    public Text TitleText;
    public Text InfoText;
    public Text PriceText;
    public Text ButtonText;
    public Image ItemImage;
    public Button Button;
    public Coroutine c_MovingColor;
    public void Awake()
    {
        Initialize();
    }
    public void Initialize() {
        if (Initialized) { 
            return;
        }
        int Level = SaveDataManager.GetSaveData().ItemLevel[itemType];
        item = ItemDefine.Ins.GetItemConsiderLevel(itemType,Level);
        SetUI();
        Initialized = true;
    }
    /// <summary>
    /// お金が足りなかった場合にシーン跨いでもbuttonの表示の変化を起こせる
    /// </summary>
    public void Update()
    {
        Initialize();
        // At levels 0 to 9 the label shows Buy or Upgrade when Value covers the price, and "-"
        // otherwise. At level 10 the button and price are hidden.
        if (item.Level == 0)
        {
            ButtonText.text = CoinHolder.Ins.Value >= item.Price ? Lang.GetLang("Buy") : "-";
        }
        else if (0 < item.Level &&item.Level < 10)
        {
            ButtonText.text = CoinHolder.Ins.Value >= item.Price ? Lang.GetLang("Upgrade") : "-";
        }
        else if (item.Level == 10)
        {
            Button.gameObject.SetActive(false);
            PriceText.gameObject.SetActive(false);
        }
    }
    public void TapButton()
    {
        // Taps that the coins can't cover are ignored without feedback.
        if (CoinHolder.Ins.Value < item.Price)
        {
            return;
        }
        World.Ins.button.Play();
        // The price is truncated to int and passed as a negative change, which CoinHolder counts
        // down on screen. A Handgun at level 0 costs 800 and leaves the panel at level 1, priced
        // at 1600.
        CoinHolder.Ins.ChangedCoin((int)item.Price * -1);
        int Level = item.Level + 1;
        item = ItemDefine.Ins.GetItemConsiderLevel(itemType, Level);
        // Saves both the level and the coins, so a purchase persists through SaveDataManager.
        SaveDataManager.ChangedItemLevel(itemType, Level);
        SaveDataManager.SaveCoin(CoinHolder.Ins.Value);
        SetUI();
        if (c_MovingColor != null)
        {
            StopCoroutine(c_MovingColor);
        }
        c_MovingColor = StartCoroutine(MovingColor(Level));
    }
    public void SetUI()
    {
        ItemImage.sprite = ItemDefine.Ins.GetIconFromItemType(itemType);
        LevelText.text = "Level" + item.Level.ToString();
        TitleText.text = Lang.GetLang(item.DefaultName);
        // These four types show only VehiclePower, labelled as Speed; every other type lists its
        // weapon stats.
        if (itemType == ItemType.Truck || itemType == ItemType.Scooter || itemType == ItemType.Tank || itemType == ItemType.AirPlane)
        {
            InfoText.text = Lang.GetLang("Speed") + " " + item.VehiclePower.ToString("f1");
        }
        else
        {
            InfoText.text =
                Lang.GetLang("Attack") + " " + item.Power.ToString("f1") + ", " + Lang.GetLang("Lock on") + " " + item.LockOn.ToString("f0") + " \n"
                + Lang.GetLang("Range") + " " + item.Range.ToString("f0") + "m, " + Lang.GetLang("Interval") + " " + item.Interval.ToString("f2") + " \n"
                + Lang.GetLang("Aim size") + " ( " + item.AimX.ToString("f0") + ", " + item.AimY.ToString("f0") + " )";
        }
        PriceText.text = item.Price.ToString() + "c";
        ButtonText.text = item.Level == 0 ? Lang.GetLang("Buy") : Lang.GetLang("Upgrade");
        // Panel colour encodes the level: 0 is unowned, 1 to 9 is owned and 10 is maxed.
        if (item.Level == 0)
        {
            PanelImage.color = ItemPanelManager.Ins.HaveNotColor;
        }
        else if (0 < item.Level && item.Level < 10)
        {
            PanelImage.color = ItemPanelManager.Ins.HaveColor;
        }
        else if (item.Level == 10)
        {
            PanelImage.color = ItemPanelManager.Ins.MaxColor;
        }
    }
    /// <summary>
    /// 購入決定時の演出
    /// </summary>
    public IEnumerator MovingColor(int level) {
        // Waits a frame, then flashes white and fades to the maxed colour from level 10 up, or the
        // owned colour otherwise.
        yield return null;
        PanelImage.color = Color.white;
        Color targetColor = 9 < level ? ItemPanelManager.Ins.MaxColor : ItemPanelManager.Ins.HaveColor;
        float lerp = 0.0f;
        float speed = 1.0f;
        while (lerp < 1.0f) {
            lerp = Mathf.Clamp(lerp + Time.deltaTime * speed, 0, 1);
            PanelImage.color = Color.Lerp(PanelImage.color, targetColor, lerp);
            yield return null;
        }
    }
    public void TapPanel() {
        // Only owned items spawn. The copy appears one unit in front of DavidController at a
        // random extra height of 0 to 5, under the vehicle or arm container by type.
        if (item.Level > 0) {
            World.Ins.reload.Play();
            GameObject g =Instantiate(ItemDefine.Ins.GetPrefab(itemType)) ;
            Vector3 pos = DavidController.Ins.transform.position + DavidController.Ins.transform.forward;
            pos.y += Random.value * 5f;
            g.transform.position = pos;
            if(itemType==ItemType.Truck||itemType==ItemType.Scooter|| itemType == ItemType.Tank || itemType == ItemType.AirPlane)
            {
                g.transform.SetParent(Vehicles.Ins.transform);
            }
            else
            {
                g.transform.SetParent(Arms.Ins.transform);
            }
        }
    }
}
