/*
 * Rocket weapon. Holding fire launches rockets, paced by FireInterval, for as long as durability
 * stays at or above UseDurability. It fires one rocket at each locked enemy, or a single rocket
 * toward the camera target when nothing is locked. Aiming narrows the camera FOV and switches to
 * the aiming sight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RocketLauncher : Arm
{
    public ParticleSystem particle;
    public AudioSource audioSource;
    public float UseDurability = 0.1f;

    public void Awake()
    {
        // Clearing the flag first makes Initialize run its body exactly once from Awake.
        Initialized = false;
        Initialize();
    }

    public override void Initialize()
    {
        if (Initialized) return;
        itemType = ItemType.RocketLauncher;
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
        particle.gameObject.SetActive(value);
        // If durability has run low, the held fire input is released, which stops further
        // HoldingFire calls from the proxy.
        if (Durability < UseDurability)
        {
            InputProxy.Ins.InputFire(false);
            return;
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

        audioSource.Play();
        particle.Play();
        StartCoroutine(psStop());
        Dictionary<string, Enemy> dic = SiteManager.Ins.GetLockedEnemys();
        if (dic != null && dic.Count > 0)
        {
            foreach (KeyValuePair<string, Enemy> item in dic)
            {
                // Each rocket is aimed at the centre of its enemy's collider bounds, not at the
                // enemy's pivot point.
                Vector3 endPos = item.Value.GetComponent<Collider>().bounds.center;
                // Rockets spawn one unit in front of the muzzle particle.
                Vector3 firePos = particle.transform.position + particle.transform.forward;
                var ammo = Instantiate(PrefabManager.Ins.RocketAmmo, firePos, Quaternion.identity);
                ammo.transform.SetParent(World.Ins.transform);
                // The rocket carries UsePower as its damage.
                ammo.GetComponent<TankAmmo>().SetPower(this.UsePower);
                ammo.transform.LookAt(endPos);
            }
        }
        else
        {
            Vector3 firePos = particle.transform.position + particle.transform.forward;
            var ammo = Instantiate(PrefabManager.Ins.RocketAmmo, firePos, Quaternion.identity);
            ammo.transform.SetParent(World.Ins.transform);
            ammo.GetComponent<TankAmmo>().SetPower(this.UsePower);
            // With no lock, the rocket flies toward the point the camera is looking at.
            ammo.transform.LookAt(LerpCamera.Ins.cameraTarget.position);
        }
    }

    /// <summary>
    /// Stops the muzzle particle 0.1 seconds after each shot.
    /// </summary>
    public IEnumerator psStop()
    {
        yield return new WaitForSeconds(0.1f);
        particle.Stop();
    }
}
