/*
 * Drives the player character. Update blends the walk animation and, at the OnGroundUI interval,
 * runs a sphere-cast ground check that starts LerpGround to settle or drop the body. FixedUpdate
 * steers a car or an airplane while in a vehicle, and SetVehicle swaps the player, camera and UI
 * between foot and vehicle. GetDamage works with ArmManager to release a charging throw, and with
 * RagController and the dead panel on death. HPManager and ArmManager read Hp, Dead and
 * currentVehicle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talranex.Utils;
using UnityEngine.UI;

public class DavidController : SingletonMonoBehaviour<DavidController>
{
    public CharacterController characterController;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    public Animator Anim;

    public float Hp = 100;

    public bool Aiming;

    public bool Dead;

    public Vehicle currentVehicle;

    public AudioSource audioSource;

    public float GotDamageElapsed;

    public bool OnGround;

    public UpdateInterval OnGroundUI = new UpdateInterval(0.05f, 0);

    public Coroutine c_LerpGround;

    public float FalingSpeed;

    public UnityEngine.AI.NavMeshAgent nma;

    /// <summary>
    /// A ragdoll counts as grounded. A 0.2-radius sphere is cast down from 0.5 above the pivot, and
    /// a hit farther than 1.2 counts as a fall. Each check restarts LerpGround toward the hit
    /// height. The method returns false with no hit within 10000.
    /// </summary>
    public bool CheckOnGround()
    {
        if (RagController.Ins.IsRag)
        {return true; }

        float castRadius = 0.2f;

        Vector3 origin = transform.position + new Vector3(0, 0.5f, 0);
        // Obtain the raycast direction
        Vector3 dir = -transform.up;
        // Declare a variable to store raycast information in.
        RaycastHit hit;
        if (Physics.SphereCast(origin, castRadius, dir, out hit, 10000))
        {
            var fall = 1.2f < hit.distance ? true : false;
            if (c_LerpGround != null)
            { StopCoroutine(c_LerpGround); }
            c_LerpGround = StartCoroutine(LerpGround(hit.point.y, fall));
            return !fall;
        }
        else { return false; }
    }

    /// <summary>
    /// Stops within 0.03 of the target height or when the ragdoll starts. When falling, FalingSpeed
    /// builds up and the drop rate is 10 + 2×FalingSpeed per second, so FalingSpeed 1 gives 12. The
    /// height is never allowed below the ground. Otherwise it eases a 10×deltaTime share per frame.
    /// </summary>
    IEnumerator LerpGround(float hitPointY, bool fall = false)
    {
        while (true)
        {
            if (0.03f > Mathf.Abs(transform.position.y - hitPointY) || RagController.Ins.IsRag)
            { break; }
            if (fall)
            {
                FalingSpeed += Time.deltaTime;
                var d = transform.position.y - Time.deltaTime * (10 + FalingSpeed * 2);
                var TH = d < hitPointY ? hitPointY : d;
                transform.SetPositionY(TH);
            }
            else
            {
                var TH = Mathf.Lerp(transform.position.y, hitPointY, Time.deltaTime * 10);
                transform.SetPositionY(TH);
            }
            yield return null;
        }
    }

    void Start()
    {
        Dead = false;
        Hp = 100;
        Anim = GetComponent<Animator>();
        InputUIManager.Ins.ChangeUIType(UIType.NoArm);
    }

    void Update()
    {
        // The damage cooldown keeps counting even while in ragdoll.
        GotDamageElapsed += Time.deltaTime;

        if (RagController.Ins.IsRag)
        {
            return;
        }

        MoveProcess();
        if (currentVehicle == null && !RagController.Ins.IsRag)
        {
            if (OnGroundUI.IsTimeHasCome(Time.deltaTime))
            {               
                var b = CheckOnGround();
                // Landing after FalingSpeed passes 1 switches to ragdoll. This check must come
                // before FalingSpeed is reset on a grounded result.
                if (FalingSpeed>1 && b)
                {
                    RagController.Ins.ToRag();
                }
                Anim.SetBool("onGround", b);
              
                if (b)
                {
                    FalingSpeed = 0;
                }
            }
        }
    }

    /// <summary>
    /// A car controller takes priority if a vehicle has both kinds of controller.
    /// </summary>
    private void FixedUpdate()
    {
        if (currentVehicle == null)
        {        
            return;
        }
        if (currentVehicle.carController != null)
        {
            DriveCar();
        }
        else if (currentVehicle.airController != null)
        {
            DriveAirPlane();
        }

    }

    public void GetDamage(float damage, Vector3? force=null)
    {
        // Hits are ignored once dead, or within one second of the last hit.
        if (Dead)
        {
            return;
        }
        if (GotDamageElapsed<1)
        {
            return;
        }
        audioSource.Play();
        // A throw charged for more than 0.1 s is released at once with its current charge.
        if (ArmManager.Ins.ThrowElapsed>0.1f)
        {
            ArmManager.Ins.NoIK = true;
            ArmManager.Ins.ClearTrajectories();
            ArmManager.Ins.ThrowEvent();
        }
        GotDamageElapsed = 0;
            // Blood and damage text appear at random offsets of ±0.5 per axis, around a point one
            // unit above the player.
            var bloodPos = transform.position;
            bloodPos.y++;
            var RV1 = Random.value - 0.5f;
            bloodPos.x += Random.value - 0.5f;
            bloodPos.y += RV1;
            bloodPos.z += Random.value - 0.5f;

            GameObject go = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.Blood, bloodPos, Quaternion.identity);
            var de = Instantiate(SingletonMonoBehaviour<PrefabManager>.Ins.DamageText).GetComponent<DamageText>();
            var pos = transform.position;
            pos += new Vector3(Random.value - 0.5f, (Random.value - 0.5f)+1, Random.value - 0.5f);
            de.Initialize(damage, DamageText.RedDamage, pos);

        // Hp is clamped to 0 to 100. For example, Hp 15 taking 20 damage becomes 0 and calls Die;
        // otherwise the hit animation plays.
        Hp = Mathf.Clamp(Hp - (damage),0, 100);
        if (Hp == 0)
        {         
            Die();
        }
        else
        {          
            Anim.SetTrigger("GetDamage");
        }
    }

    /// <summary>
    /// Leaves the vehicle first, so the player, camera and UI are restored, then drops the arm. It
    /// then starts the ragdoll and shows the dead panel after one second.
    /// </summary>
    internal void Die()
    {
        Dead = true;
        SetVehicle(null);

        if (ArmManager.Ins.currentArm != null)
        {
            ArmManager.Ins.currentArm.LetGo();
        }
        RagController.Ins.ToRag();
        StartCoroutine(ShowDeadPanel());
    }
    public IEnumerator ShowDeadPanel()
    {
        yield return new WaitForSeconds(1);
        DeadPanelManager.Ins.Show(true);
    }

    public void MoveProcess()
    {
        if (currentVehicle == null)
        {
            Walk();
        }
    }

    public float GetDistance(Vector3 pos)
    {
        return Vector3.Distance(pos, this.transform.position);
    }

    /// <summary>
    /// Leaving a vehicle lifts the player 1.5, shows them again, points the camera back at them and
    /// restores the arm's UI and site. Entering a vehicle hides the player and arm, moves the
    /// camera to CameraPos and shows the vehicle UI; tanks also set the site. Null only exits, and
    /// a new vehicle first exits the old one.
    /// </summary>
    public void SetVehicle(Vehicle vehicle)
    {
        if (currentVehicle != null)
        {
            if (currentVehicle.RidingDavid)
            { currentVehicle.RidingDavid.SetActive(false); }
            transform.SetPositionY(transform.position.y + 1.5f);
        ShowMe(true);
            SingletonMonoBehaviour<CameraScript>.Ins.SetChaseTransform(transform);

            if (ArmManager.Ins.currentArm != null)
            {
                InputUIManager.Ins.ChangeUIType(ArmManager.Ins.currentArm.uiType);
                SiteManager.Ins.SetSite(ArmManager.Ins.currentArm.UsuallySite);
            }
            else
            {
                InputUIManager.Ins.ChangeUIType(UIType.NoArm);
                SiteManager.Ins.ClearSize();
            }
            if (ArmManager.Ins.currentArm != null)
            {
                ArmManager.Ins.currentArm.ShowMesh(true);
            }
            currentVehicle = null;
        }

        if (vehicle != null)
        {
            currentVehicle = vehicle;
            if (currentVehicle.RidingDavid)
            { currentVehicle.RidingDavid.SetActive(true); }
            if (ArmManager.Ins.currentArm != null)
            {
                ArmManager.Ins.currentArm.ShowMesh(false);
            }
            currentVehicle.rigid.interpolation = RigidbodyInterpolation.Interpolate;
            ShowMe(false);
            SingletonMonoBehaviour<CameraScript>.Ins.SetChaseTransform(vehicle.CameraPos);
            if (currentVehicle.carController != null)
            {
                currentVehicle.carController.Move(0, -0.1f, -0.1f, 0f);
            }
            InputUIManager.Ins.ChangeUIType(currentVehicle.uiType);
            if (vehicle.uiType == UIType.Tank)
            {
                SiteManager.Ins.SetSite(vehicle.VehicleSite);
            }
        }
    }


    /// <summary>
    /// FB and LR follow input z and x at a rate of 8×deltaTime. With no input they ease back to
    /// zero at 10×deltaTime.
    /// </summary>
    public void Walk()
    {
        var dir = InputProxy.Ins.moveInput.currentDir;

        var f = Anim.GetFloat("FB");
        var lr = Anim.GetFloat("LR");
        if (dir != Vector3.zero)
        {
            Anim.SetLerp("FB", f, dir.z, Time.deltaTime * 8);
            Anim.SetLerp("LR", lr, dir.x, Time.deltaTime * 8);
        }
        else
        {
            Anim.SetLerp("FB", f, 0, Time.deltaTime * 10);
            Anim.SetLerp("LR", lr, 0, Time.deltaTime * 10);
        }
    }

    /// <summary>
    /// Accel is 1 or 0 and brake is -1 or 0. Holding stop scales velocity by 1−2×deltaTime each
    /// step. Steering past ±0.5 or accelerating swings the camera yaw toward the car's heading;
    /// braking alone swings it to face backwards. The player follows the car's position.
    /// </summary>
    public void DriveCar()
    {
        float h = InputProxy.Ins.HandlingValue;
        int accel =  InputProxy.Ins.HoldingAccel ? 1 : 0;
        int brake = InputProxy.Ins.HoldingBrake ? -1 : 0;      

        if (InputProxy.Ins.HoldingStop)
        {
            currentVehicle.rigid.velocity = currentVehicle.rigid.velocity * (1-Time.deltaTime * 2);
        }
        currentVehicle.carController.Move(h, accel, brake, 0f);

        if (h > 0.5f || h < -0.5f || accel > 0.5f)
        {
            var t = Quaternion.Lerp(SingletonMonoBehaviour<CameraScript>.Ins.transform.rotation, currentVehicle.transform.rotation, Time.deltaTime * 3);
            SingletonMonoBehaviour<CameraScript>.Ins.transform.SetEulerAnglesY(t.eulerAngles.y);
        }
        else if (brake < -0.5f)
        {
            var t = Quaternion.Lerp(SingletonMonoBehaviour<CameraScript>.Ins.transform.rotation, currentVehicle.transform.rotation * Quaternion.AngleAxis(180, new Vector3(0, 1, 0)), Time.deltaTime * 3);
            SingletonMonoBehaviour<CameraScript>.Ins.transform.SetEulerAnglesY(t.eulerAngles.y);
        }

        transform.position = currentVehicle.transform.position;
    }

    public void DriveAirPlane()
    {
        var dir = InputProxy.Ins.moveInput.currentDir;

        bool Hold = InputProxy.Ins.HoldingAccel;
        // Throttle is 1 while accel is held and -1 otherwise. Holding stop forces -1 and damps
        // velocity the same way as the car.
        float throttle = Hold ? 1 : -1;

        if (InputProxy.Ins.HoldingStop)
        {
            throttle = -1;
            currentVehicle.rigid.velocity = currentVehicle.rigid.velocity * (1 - Time.deltaTime*2);
        }


        if ( dir.x > 0.5f || dir.x < -0.5f || throttle > 0.5f )
        {
            var t = Quaternion.Lerp(SingletonMonoBehaviour<CameraScript>.Ins.transform.rotation, currentVehicle.transform.rotation, Time.deltaTime * 3);
            SingletonMonoBehaviour<CameraScript>.Ins.transform.SetEulerAnglesY(t.eulerAngles.y);
        }

        currentVehicle.airController.Move(0, dir.z, dir.x, throttle, false);

        transform.position = currentVehicle.transform.position;
    }

    /// <summary>
    /// The collider controller and the mesh are turned on or off together, so a hidden player
    /// cannot collide.
    /// </summary>
    public void ShowMe(bool show = true)
    {
        characterController.enabled = show;
        skinnedMeshRenderer.enabled = show;
    }
}
