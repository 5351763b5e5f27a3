/*
 * Sniper rifle. When not aiming, a shot damages every locked enemy. When aiming, it raycasts from
 * the screen centre and damages only the enemy it hits. Aiming zooms the FOV to 10, changes the
 * input UI and fades in the scope mask. Every shot spawns a trail that a coroutine moves toward
 * where the camera is looking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sniper : Arm
{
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
        itemType = ItemType.Sniper;
        uiType = UIType.FireArm;
        base.Initialize();
        // This must run after base.Initialize, which builds AmingSite from the item stats; the
        // aiming sight size is then cleared.
        AmingSite.Size = Vector2.zero;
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
        CameraScript.Ins.SetFOV(value ? 10f : 60f);
        SiteManager.Ins.SetSite(value ? AmingSite : UsuallySite);
        if (value)
        {
            // The scope UI and mask are shown while aiming and swapped back to the normal fire-arm
            // UI when aiming stops.
            InputUIManager.Ins.ChangeUIType(UIType.Sniper);
            SniperMask.Ins.SetShow(true);
        }
        else
        {
            InputUIManager.Ins.ChangeUIType(UIType.FireArm);
            SniperMask.Ins.SetShow(false);
        }
    }

    public override void InputFire(bool value)
    {
        //発射入力
        particle.gameObject.SetActive(value);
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
        // Aiming is read from the controller state set in InputAim.
        if (!DavidController.Ins.Aiming)
        {
            Dictionary<string, Enemy> dic = SiteManager.Ins.GetLockedEnemys();
            foreach (KeyValuePair<string, Enemy> item in dic)
            {
                Vector3 a = item.Value.transform.position - this.transform.position;
                a.Normalize();
                item.Value.GetDamage(UsePower, a * 10f);
            }
        }
        else
        {
            // The ray starts at the pixel in the middle of the screen, using integer halves of the
            // width and height.
            Vector3 centerPos = new Vector3(Screen.width / 2, Screen.height / 2);
            Ray ray = LerpCamera.Ins.GetComponent<Camera>().ScreenPointToRay(centerPos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1000f))
            {
                // Only an Enemy component on the collider's own GameObject counts. A hit on a
                // child collider whose object has no Enemy does no damage.
                var enemy = hit.collider.gameObject.GetComponent<Enemy>();
                if (enemy != null)
                {
                    Vector3 a = enemy.transform.position - this.transform.position;
                    a.Normalize();
                    // Doubling before the scale by 10 gives aimed shots a knockback of length 20
                    // instead of 10.
                    a *= 2f;
                    enemy.GetDamage(UsePower, a * 10f);
                }
            }
        }
        var trail = Instantiate(PrefabManager.Ins.SniperTrail, particle.transform.position, Quaternion.identity);
        trail.transform.parent = World.Ins.transform;

        // The end point defaults to 2000 units along the camera forward and is pulled in to the
        // hit point when the 1000-unit raycast hits something.
        Vector3 endPos = LerpCamera.Ins.transform.position + (LerpCamera.Ins.transform.forward * 2000f);
        Vector3 startPos = LerpCamera.Ins.transform.position;
        RaycastHit LookHit;
        if (Physics.Raycast(LerpCamera.Ins.transform.position, endPos - startPos, out LookHit, 1000f))
        {
            endPos = LookHit.point;
        }
        StartCoroutine(OneWait(trail, endPos));
    }

    private IEnumerator OneWait(GameObject t, Vector3 endPos)
    {
        // Waiting one frame lets the new trail's spawn position take effect before it is turned
        // and moved.
        yield return null;
        float leap = 1f;

        t.transform.LookAt(endPos);
        // The trail flies at 3000 units per second for up to 1 second and snaps to endPos once it
        // is farther from the camera than endPos is.
        while (leap > 0f)
        {
            leap -= Time.deltaTime;
            t.transform.position += t.transform.forward * Time.deltaTime * 3000f;
            
            if (Vector3.Distance(LerpCamera.Ins.transform.position, endPos) < Vector3.Distance(LerpCamera.Ins.transform.position, t.transform.position))
            {
                t.transform.position = endPos;
                break;
            }
            yield return null;
        }

        // The trail object is destroyed 2 seconds after it stops moving.
        Destroy(t, 2f);
    }

    public IEnumerator psStop()
    {
        yield return new WaitForSeconds(0.1f);
        particle.Stop();
    }
}
