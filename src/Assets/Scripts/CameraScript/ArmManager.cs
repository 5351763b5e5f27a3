/*
 * Manages the single arm the player holds. Take attaches an arm to the right hand, fades the aim
 * layer back in and switches the input UI; LetGo releases it and resets the UI, input and site
 * size. While the throw input is held, Update calls ThrowingFromUpdate, which builds up
 * ThrowElapsed and lays out a ten-point predicted arc. Throw starts the animation, and ThrowEvent
 * launches the arm with GetForce. OnAnimatorIK poses the hands for FireArm and Sniper arms.
 * currentArm, ThrowElapsed and NoIK are shared with DavidController, which reads and sets them
 * when the player is hit or dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talranex.Utils;

public class ArmManager : SingletonMonoBehaviour<ArmManager>
{
    public Arm currentArm;
    public Transform RightHandPos;
    public Transform Trajectory;
    public GameObject TrajectoriesLine;
    GameObject TrajectoriesLineObj;

    public List<Transform> Trajectories = new List<Transform>();
    public bool NoIK;

    /// <summary>
    /// Seconds the throw input has been held. Take and OnThrow reset it, and GetForce caps it at
    /// 1.5. DavidController.GetDamage reads it to decide whether a charged throw should be released
    /// at once.
    /// </summary>
    public float ThrowElapsed;

    public void Take(Arm arm)
    {
        ThrowElapsed = 0;
        // In a vehicle that has a LetGoPos, the arm is not equipped. It is placed at that drop
        // point and given the vehicle's velocity, so it leaves with the vehicle's motion.
        if (SingletonMonoBehaviour<DavidController>.Ins.currentVehicle && SingletonMonoBehaviour<DavidController>.Ins.currentVehicle.LetGoPos)
        {
            arm.transform.position = SingletonMonoBehaviour<DavidController>.Ins.currentVehicle.LetGoPos.position;
            if (arm.rigid)
            {
                arm.rigid.velocity = SingletonMonoBehaviour<DavidController>.Ins.currentVehicle.GetComponent<Rigidbody>().velocity;
            }
        }
        else
        {
            if (currentArm != null)
            {
                // Only one arm can be held. The old one is released first so its UI and input
                // state are reset before the new arm takes over.
                LetGo(currentArm);
            }
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetTrigger("Take");
            // The body is made kinematic and the collider turned off, so the held arm follows the
            // hand without physics pushing it or hitting the player.
            arm.rigid.isKinematic = true;
            arm.rigid.interpolation = RigidbodyInterpolation.None;
            arm.col.enabled = false;
            arm.transform.SetParent(RightHandPos);
            arm.transform.rotation = RightHandPos.rotation;
            arm.transform.localPosition = Vector3.zero;
            // This moves the arm back by the offset of its RigntHandPoint from its pivot, so the
            // grip point sits on the hand rather than the pivot. For example, a grip 0.1 in front
            // of the pivot moves the arm 0.1 back.
            arm.transform.position -= arm.RigntHandPoint.position - arm.transform.position;
            NoIK = false;

            currentArm = arm;
            // This is reached inside a vehicle only when it has no LetGoPos. The arm is then
            // hidden and the vehicle UI is kept; on foot, the arm's own UI type is shown.
            if (SingletonMonoBehaviour<DavidController>.Ins.currentVehicle)
            {
                currentArm.ShowMesh(false);
            }
            else
            {
                InputUIManager.Ins.ChangeUIType(arm.uiType);
            }
            // The aim layer is set to zero and then ramped back up to full weight by the coroutine
            // below.
            int ind = SingletonMonoBehaviour<DavidController>.Ins.Anim.GetLayerIndex("Aim Layer");
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetLayerWeight(ind,0.0f);
            StartCoroutine(SetLayerSetLayerWeight(0));
        }

    }

    

    /// <summary>
    /// Raises the Aim Layer weight by Time.deltaTime each frame, starting from f. From 0 it reaches
    /// 1 after about one second of frames. The loop overshoots slightly, so the last call pins the
    /// weight to exactly 1.
    /// </summary>
    IEnumerator SetLayerSetLayerWeight(float f)
    {
        var ind = SingletonMonoBehaviour<DavidController>.Ins.Anim.GetLayerIndex("Aim Layer");

        while (f <= 1)
        {
            f += Time.deltaTime*1;
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetLayerWeight(ind, f);
            yield return 0;
        }
        SingletonMonoBehaviour<DavidController>.Ins.Anim.SetLayerWeight(ind, 1);
        yield break;
    }

    private void OnAnimatorIK()
    {
        if (!SingletonMonoBehaviour<DavidController>.Ins.Anim)
        { return; }

        // IK applies only to FireArm and Sniper arms, and not while NoIK is set during a throw.
        // Otherwise "Both" is cleared so the two-handed pose is dropped.
        if (currentArm == null || ((currentArm.uiType != UIType.FireArm && currentArm.uiType != UIType.Sniper) || NoIK))
        {
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetBool("Both", false);
            return;
        }

        Animator animator = SingletonMonoBehaviour<DavidController>.Ins.Anim;
        int LayerIndex = SingletonMonoBehaviour<DavidController>.Ins.Anim.GetLayerIndex("Aim Layer");
        // The aim layer turns off when FB is above 0.8, which Walk sets from forward input.
        // Holding attack also turns it off, and that check runs last, so it wins.
        if (animator.GetFloat("FB") > 0.8f)
        {
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetLayerWeight(LayerIndex, 0);
        }
        else
        {
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetLayerWeight(LayerIndex, 1);
        }
        if (InputProxy.Ins.HoldingAttack)
        {
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetLayerWeight(LayerIndex, 0);
        }


        // With a LeftIKTransform, the left hand is pulled halfway toward it for a two-handed grip.
        // Right-hand aiming is skipped in this case.
        if (currentArm.LeftIKTransform !=null)
        {
            animator.SetBool("Both", true);

            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0.5f);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0.5f);

            animator.SetIKPosition(AvatarIKGoal.LeftHand, currentArm.LeftIKTransform.position);

            animator.SetIKRotation(AvatarIKGoal.LeftHand, currentArm.LeftIKTransform.rotation);
        }
        else
        {
            // Without a left grip, the right hand aims at a point 100 forward, 40 right and 30 up
            // from the camera. It uses full position weight and is turned to face that point from
            // the arm.
            Vector3 ikPosition = LerpCamera.Ins.thisCamera.transform.position;
            ikPosition += LerpCamera.Ins.thisCamera.transform.forward * 100;
            ikPosition += LerpCamera.Ins.thisCamera.transform.right * 40;
            ikPosition += LerpCamera.Ins.thisCamera.transform.up * 30;

            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0.5f);

            animator.SetIKPosition(AvatarIKGoal.RightHand, ikPosition);

            var ikRotation = Quaternion.LookRotation(ikPosition-currentArm.transform.position);

            animator.SetIKRotation(AvatarIKGoal.RightHand, ikRotation);
        }
    }

    public void LetGo(Arm arm)
    {
        SingletonMonoBehaviour<SniperMask>.Ins.SetShow(false);
        SingletonMonoBehaviour<SniperMask>.Ins.SetShowOnlyD(false);

        // The held arm is released and the reference cleared, so IK, Update and later Take calls
        // see no arm.
        if (currentArm)
        {
            currentArm.LetGo();

        }
        currentArm = null;

        // The UI falls back to car controls in a vehicle, or to the no-arm layout on foot.
        if (SingletonMonoBehaviour<DavidController>.Ins.currentVehicle)
        {
            InputUIManager.Ins.ChangeUIType(UIType.Car);
        }
        else
        {
            InputUIManager.Ins.ChangeUIType(UIType.NoArm);
        }

        InputProxy.Ins.Clear();

        SiteManager.Ins.ClearSize();
    }



    public void OnThrow()
    {
        ThrowElapsed = 0;
    }

    /// <summary>
    /// Turns IK off so the throw animation plays unaltered, then triggers it and removes the arc
    /// preview. The arm itself leaves only in ThrowEvent.
    /// </summary>
    public void Throw()
    {
        if (currentArm != null)
        {
            NoIK = true;
            SingletonMonoBehaviour<DavidController>.Ins.Anim.SetTrigger("Throw");
        }
        ClearTrajectories();

    }
    /// <summary>
    /// Physics is turned back on before AddForce, because a kinematic body ignores forces. LetGo
    /// comes last, after Threw has run on the arm.
    /// </summary>
    public void ThrowEvent()
    {
        if (currentArm != null)
        {
            currentArm.transform.SetParent(World.Ins.transform);
            currentArm.transform.position=GetThrowLaunchPos();
            currentArm.rigid.isKinematic = false;
            currentArm.col.enabled = true;
            var force = GetForce();
            currentArm.rigid.AddForce(force);
            currentArm.Threw();
            LetGo(currentArm);
        }
    }

    /// <summary>
    /// The launch point is one unit in front of the player and 2.5 units up. GetForce and the arc
    /// preview use the same point.
    /// </summary>
    public Vector3 GetThrowLaunchPos()
    {
        Vector3 force = SingletonMonoBehaviour<DavidController>.Ins.transform.position;
        force += SingletonMonoBehaviour<DavidController>.Ins.transform.forward;
        force.y += 2.5f;
        return force;
    }

    /// <summary>
    /// The force is (camera forward with y raised by 0.5) × 400 × ThrowElapsed, with ThrowElapsed
    /// capped at 1.5 and written back. Flat forward held for 1 s gives (0,200,400); held for 3 s it
    /// is capped to give (0,300,600). A zero hold gives zero force.
    /// </summary>
    public Vector3 GetForce()
    {
        if (ThrowElapsed>1.5f)
        {
            ThrowElapsed = 1.5f;
        }
        Vector3 force = LerpCamera.Ins.transform.forward;
        force.y += 0.5f;
        Vector3 v = force * 400;
        v *= ThrowElapsed * 1.0f;

        return v;
    }
    /// <summary>
    /// Every marker and the line object are destroyed, then the list is replaced so the next
    /// ThrowingFromUpdate rebuilds all ten.
    /// </summary>
    public void ClearTrajectories()
    {
        if (Trajectories!=null)
        {
            foreach (var item in Trajectories)
            {
                if (item!=null)
                {
                    Destroy(item.gameObject);
                }
            }
        }
        if (TrajectoriesLineObj != null)
        {
            Destroy(TrajectoriesLineObj);
        }
        Trajectories = new List<Transform>();
    }
    /// <summary>
    /// Runs each frame while throw is held. The charge time grows even when no arm is held.
    /// </summary>
    public void ThrowingFromUpdate()
    {
        ThrowElapsed += Time.deltaTime;

        if (!currentArm)
        {
            return;
        }
        // Markers are created once per charge. Fewer than ten, for example right after a clear,
        // triggers a full rebuild.
        if (Trajectories.Count<10)
        {
            ClearTrajectories();
           Trajectories = new List<Transform>();
            for (int i = 0; i < 10; i++)
            {
                var t = (Instantiate(Trajectory) as Transform);               
                Trajectories.Add(t);
            }
        }

        if (TrajectoriesLineObj == null)
        {
            TrajectoriesLineObj = Instantiate(TrajectoriesLine);
        }

        var LaunchPos = GetThrowLaunchPos();
        var forceTo = GetForce();

        var lineRenderer = TrajectoriesLineObj.GetComponent<LineRenderer>();
        lineRenderer.numPositions = Trajectories.Count;
        for (int j = 0; j < Trajectories.Count; j++)
        {
            // The path is sampled at steps of 0.15, from 0 at j=0 to 1.35 at j=9. It uses the same
            // launch point, force and arm mass as ThrowEvent, so the preview matches the real
            // throw.
            var distance = j * 0.15f;
            var calcedPos = TrajectoryCalculate.Force(LaunchPos, forceTo, currentArm.rigid.mass, Physics.gravity, 1, distance);
            Trajectories[j].transform.position = calcedPos;
            lineRenderer.SetPosition(j, calcedPos);
        }
    }

    public void HoldingAttack()
    {
     
    }

    /// <summary>
    /// With an arm, the hit is handed to the arm. Unarmed, id values 1 to 4 deal 10 to 40 damage
    /// and any other id deals 0. Each locked enemy is pushed by 10 along the direction from this
    /// object to the enemy.
    /// </summary>
    public void AttackEvent(int id = 0)
    {
        if (currentArm != null)
        {
            currentArm.HitEvent();
        }
        else
        {
            int damage = id==1? (10): (id==2? 20: (id==3? 30: (id==4? 40: 0)));

            var list = SingletonMonoBehaviour<SiteManager>.Ins.GetLockedEnemys();
            if (list != null)
            {
                foreach (var item in list)
                {
                    Vector3 force = item.Value.transform.position - transform.position;
                    force.Normalize();
                    item.Value.GetDamage(damage, force*10);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (InputProxy.Ins.HoldingThrow)
        {
            ThrowingFromUpdate();
        }

        if (currentArm)
        {
            // The HUD shows the held arm's info text, or clears it when nothing is held.
            HaveText.Ins.SetText(currentArm.InfoText.text);
        }
        else
        {
            HaveText.Ins.SetText(string.Empty);
        }
    }
}
