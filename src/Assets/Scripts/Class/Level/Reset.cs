/*
 * Returns the game world to a fresh state behind a fading full-screen panel. TapReset also stops
 * the celebration effect and saves the coin count; both it and NoAdReset stop any reset coroutine
 * that is already running before starting a new one. ResetCorutine fades the panel in and can show
 * an ad. It then clears the player's vehicle and held arm, the items and every spawned arm,
 * vehicle, enemy, dead lock and tank ammo, revives the player at the origin, and fades the panel
 * out. PanelMove runs both fades and keeps the hint text's alpha in step with the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Reset : SingletonMonoBehaviour<Reset>
{
    public Image Panel;
    public Text Hint;
    public Vector3 PanelHidePos;
    public Color HideColor;
    public Color ShowColor;

    /// <summary>
    /// Handle of the running reset, kept so that a second tap can stop the first reset before
    /// starting another.
    /// </summary>
    private Coroutine c_ResetCorutine;

    public bool Initialized;

    protected override void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Awake calls this, and the guard keeps a later call from hiding the panel again.
        if (Initialized)
            return;

        Panel.color = HideColor;
        Panel.gameObject.SetActive(false);

        Initialized = true;
    }

    public void TapReset()
    {
        World.Ins.celebrate.Stop();
        SaveDataManager.SaveCoin(CoinHolder.Ins.Value);
        if (c_ResetCorutine != null)
            StopCoroutine(c_ResetCorutine);
        c_ResetCorutine = StartCoroutine(ResetCorutine(true));
    }

    public void NoAdReset()
    {
        if (c_ResetCorutine != null)
            StopCoroutine(c_ResetCorutine);
        c_ResetCorutine = StartCoroutine(ResetCorutine(false));
    }

    /// <summary>
    /// With ad true, an ad is shown while the panel covers the screen; NoAdReset passes false.
    /// </summary>
    IEnumerator ResetCorutine(bool ad = true)
    {
        World.Ins.cursor.Play();
        World.Ins.Music.Stop();
        Panel.raycastTarget = true;
        // Waits for the fade-in to finish so that the teardown below happens out of sight.
        yield return StartCoroutine(PanelMove(true));
        
        if (ad)
            admob.Ins.ShowAd();

        DavidController.Ins.SetVehicle(null);

        if (ArmManager.Ins.currentArm != null)
            ArmManager.Ins.LetGo(ArmManager.Ins.currentArm);

        ItemManager.Ins.Clear();

        var worldArms = Arms.Ins.transform.GetComponentsInChildren<Arm>();
        if (worldArms != null && worldArms.Count() > 0)
            foreach (var v in worldArms) Destroy(v.gameObject);

        var worldVehicles = Vehicles.Ins.transform.GetComponentsInChildren<Vehicle>();
        if (worldVehicles != null && worldVehicles.Count() > 0)
            foreach (var v in worldVehicles) Destroy(v.gameObject);

        var worldEnemys = Enemys.Ins.transform.GetComponentsInChildren<Enemy>();
        // Enemies go through RemoveEnemy instead of Destroy, unlike the other spawned objects.
        if (worldEnemys != null && worldEnemys.Count() > 0)
            foreach (var v in worldEnemys) v.RemoveEnemy();

        var worldDeadLocks = World.Ins.transform.GetComponentsInChildren<DeadLock>();
        if (worldDeadLocks != null && worldDeadLocks.Count() > 0)
            foreach (var v in worldDeadLocks) Destroy(v.gameObject);

		var worldTankAmmo = World.Ins.transform.GetComponentsInChildren<TankAmmo>();
		if (worldTankAmmo != null && worldTankAmmo.Count() > 0)
			foreach (var v in worldTankAmmo) Destroy(v.gameObject);

        RagController.Ins.ToAnimImmediately();
        DeadPanelManager.Ins.Show(false);
        DavidController.Ins.Dead = false;
        // The player is revived with full health of 100 before being moved back.
        DavidController.Ins.Hp = 100f;

        DavidController.Ins.transform.position = Vector3.zero;
        CameraScript.Ins.transform.rotation = Quaternion.identity;
        CameraScript.Ins.transform.position = Vector3.zero;

        // After a short pause, input is let through again and the music restarts before the panel
        // fades out.
        yield return new WaitForSeconds(0.1f);
        Panel.raycastTarget = false; 
        World.Ins.Music.Play();
        yield return StartCoroutine(PanelMove(false));
    }

    IEnumerator PanelMove(bool show)
    {
        Panel.gameObject.SetActive(true);
        Color target = show ? ShowColor : HideColor;
        Color origin = show ? HideColor : ShowColor;
        float lerpValue = 0;
        while (lerpValue < 1)
        {
            // At 1.5 per second the fade takes about 0.67 s (1 / 1.5). Clamping to 1 makes the
            // last frame land exactly on the target color.
            lerpValue += Time.deltaTime * 1.5f;
            lerpValue = lerpValue >= 1 ? 1 : lerpValue;
            Panel.color = Color.Lerp(origin, target, lerpValue);
            Color c = Hint.color;
            c.a = Panel.color.a;
            Hint.color = c;
            yield return null;
        }

        // Only a fade-out deactivates the panel, and a fade-in leaves it up.
        if (!show)
            Panel.gameObject.SetActive(false);
    }
}
