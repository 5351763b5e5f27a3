/*
 * Drives a taser. While fire is held, each elapsed fire interval damages every locked enemy and
 * shows a beam object whose end point is moved onto the target. The beam is hidden when fire is
 * released or when an interval finds no locked enemies. Initialization runs once from Awake, and
 * Update waits for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Taser : Arm
{
    public Transform LightObj;
    public Transform LightEndPos;
    public ParticleSystem particle;
    public AudioSource audioSource;
    public float UseDurability = 0.1f;

    public void Awake()
    {
        Initialized = false;
        Initialize();
    }

    public override void Initialize()
    {
        if (Initialized) return;
        itemType = ItemType.Taser;
        uiType = UIType.FireArm;
        base.Initialize();
        Initialized = true;
    }

    public override void Update()
    {
        if (!Initialized)
        {
            return;
        }

        base.Update();
    }

    public override void InputAim(bool value)
    {
        //エイム入力
        DavidController.Ins.Aiming = value;
        CameraScript.Ins.SetFOV(value ? 40f : 60f);
        SiteManager.Ins.SetSite(value ? AmingSite : UsuallySite);
    }

    public override void InputFire(bool value)
    {
        //発射入力
        if (value)
        {
            // Only starting to fire checks durability; releasing fire always reaches the
            // beam-hiding branch.
            if (Durability < UseDurability)
            {
                InputProxy.Ins.InputFire(false);
                return;
            }
        }
        else
        {
            // Hides the beam on release so it does not stay visible after the trigger is let go.
            if (LightObj.gameObject.activeSelf) LightObj.gameObject.SetActive(false);
        }
    }

    public override void HoldingFire()
    {
        if (Durability < UseDurability)
        {
            InputProxy.Ins.InputFire(false);
            return;
        }
        if (!FireInterval.IsTimeHasCome(Time.deltaTime)) return;

        Dictionary<string, Enemy> dic = SiteManager.Ins.GetLockedEnemys();
        foreach (KeyValuePair<string, Enemy> item in dic)
        {
            Vector3 a = item.Value.transform.position - this.transform.position;
            a.Normalize();
            item.Value.GetDamage(UsePower, a * 10f);
            // The activeSelf checks avoid calling SetActive again when the beam is already in the
            // wanted state.
            if (!LightObj.gameObject.activeSelf) LightObj.gameObject.SetActive(true);
            // With several locked enemies, the end point is moved onto each in turn and stays on
            // whichever one the loop visits last.
            LightEndPos.transform.position = item.Value.transform.position;
        }
        // Only reached after the interval elapses, so the beam can stay visible between intervals
        // even if the targets are gone.
        if (dic.Count == 0)
        {
            if (LightObj.gameObject.activeSelf) LightObj.gameObject.SetActive(false);
        }
    }
}
