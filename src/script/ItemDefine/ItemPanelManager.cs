/*
 * Slides the shop panel in and out. Initialize hides the panel, records its starting local
 * position as the hidden spot, and seeds CoinHolder with the saved coin total. Show saves the
 * current coins, then starts a slide that replaces any slide still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemPanelManager : SingletonMonoBehaviour<ItemPanelManager>
{
    public Color HaveNotColor;
    public Color HaveColor;
    public Color MaxColor;
    public Image Panel;
    public Vector3 PanelHidePos;
    public Coroutine c_PanelMove;
    public bool Initialized;
    protected override void Awake()
    {
        Initialize();
    }
    public void Initialize() {
        if (Initialized)
        {
            return;
        }
        Panel.gameObject.SetActive(false);
        PanelHidePos = Panel.rectTransform.localPosition;
        CoinHolder.Ins.ChangedCoin(SaveDataManager.GetSaveData().Coin);
        Initialized = true;
    }

    public void Show(bool ShowOrHide) {
        World.Ins.cursor.Play();
        SaveDataManager.SaveCoin(CoinHolder.Ins.Value);
        if (c_PanelMove != null) {
            StopCoroutine(c_PanelMove);
        }
        c_PanelMove = StartCoroutine(PanelMove(ShowOrHide));
        
    }
    IEnumerator PanelMove(bool show) {
        Panel.gameObject.SetActive(true);
        // Shown means local position zero, the centre of its parent. The panel stays active during
        // either slide and is turned off only after a hide finishes.
        Vector3 target = show ? Vector3.zero : PanelHidePos;
        float lerpValue = 0;
        while (lerpValue < 1.0f)
        {
            // lerpValue reaches 1 after half a second. Each frame lerps from the current position,
            // so most of the move happens early.
            lerpValue += Time.deltaTime * 2.0f;
            lerpValue = lerpValue >= 1.0f ? 1.0f : lerpValue;
            Panel.rectTransform.localPosition= Vector3.Lerp(Panel.rectTransform.localPosition, target, lerpValue);
            yield return null;
        }
        if (!show) {
            Panel.gameObject.SetActive(false);
        }
    }
}
