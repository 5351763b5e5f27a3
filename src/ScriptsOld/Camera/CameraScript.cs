/*
 * Runs a third-person camera rig each frame. The root follows ChaseTransform at 1.7 units above it
 * and yaws, while CameraCenter pitches, from rotate input plus one-shot aim and throw offsets.
 * Unless RagController reports ragdoll, the DavidController body is turned toward the main
 * camera's yaw. Pitch is then clamped, an Aim_Angle animator value is derived from it and field of
 * view is eased toward targetFOV. The offset is reset to its default and pulled to a wall hit if a
 * Wall-layer ray from the player blocks it. Turn spins the root 180 degrees in at most 0.4
 * seconds.
 */
using UnityEngine;

public class CameraScript : SingletonMonoBehaviour<CameraScript>
{
    public Transform Subcamera;

    public Transform CameraCenter;

    public LerpCamera mainCamera;

    public DavidController david;

    public Transform ChaseTransform;

    public bool Turning;

    public float targetFOV;

    void Start()
    {
        david = SingletonMonoBehaviour<DavidController>.Ins;
        ChaseTransform = david.transform;
        mainCamera = FindObjectOfType<LerpCamera>();
    }

    public void Turn()
    {
        // Turning blocks overlapping turns until the coroutine clears it.
        if (Turning) return;
        Turning = true;
        var rot = transform.rotation * Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
        StartCoroutine(turn(rot));
    }

    System.Collections.IEnumerator turn(Quaternion rot)
    {
        // The turn ends after 0.4 seconds or once the yaw is within 1 degree of the target, and
        // only the Y euler angle is applied.
        float limit = 0.4f;
        while (true)
        {
            limit -= Time.deltaTime;
            if (limit < 0f)
            {
                break;
            }
           
            var r = Quaternion.Lerp(transform.rotation, rot, Time.deltaTime * 10);
            transform.SetEulerAnglesY(r.eulerAngles.y);
           
            // The difference uses raw euler values, so when the two yaws sit on either side of
            // 0/360 the time limit ends the loop.
            if (Mathf.Abs(transform.eulerAngles.y - rot.eulerAngles.y) < 1)
            {
                break;
            }
           
            yield return 0;
        }
        Turning = false;
    }

    public void SetChaseTransform(Transform t)
    {
        ChaseTransform = t;
    }

    public void SetFOV(float fov = 60)
    {
        targetFOV = fov;
    }

    void Update()
    {   
        //카메라 추적
        if (SingletonMonoBehaviour<DavidController>.Ins.Dead)
        {
        }

        gameObject.transform.position = ChaseTransform.position;
        // Position is copied first, then y is raised 1.7 units above the chased transform.
        gameObject.transform.SetPositionY(ChaseTransform.position.y + 1.7f);

        if (!SingletonMonoBehaviour<RagController>.Ins.IsRag)
        {
            // Lerp clamps t to 1, so at 20 fps or lower the body snaps straight to the camera's
            // yaw.
            var bodyDirQuat = Quaternion.Lerp(david.transform.rotation, mainCamera.transform.rotation, Time.deltaTime * 50);
            david.transform.SetEulerAnglesY(bodyDirQuat.eulerAngles.y);
        }

        RotCamera();

        RotLimit();
        AimAngle();
        FOVLerp();
        // The default offset is restored before SetWall runs, so a wall pull lasts one frame and
        // is recomputed each frame.
        CameraPos();

        Vector3 newOver = SingletonMonoBehaviour<InputProxy>.Ins.aimInput.offSet;
        // Offsets are zeroed after reading so each input is applied once, at 10 degrees per unit:
        // x yaws the root and z pitches the centre the other way.
        SingletonMonoBehaviour<InputProxy>.Ins.aimInput.offSet = Vector3.zero;
        transform.rotation *= Quaternion.AngleAxis(newOver.x * 10, new Vector3(0, 1, 0));
        CameraCenter.rotation *= Quaternion.AngleAxis(newOver.z * -10, new Vector3(1, 0, 0));

        Vector3 newThrowOver = SingletonMonoBehaviour<InputProxy>.Ins.throwInput.offSet;
        SingletonMonoBehaviour<InputProxy>.Ins.throwInput.offSet = Vector3.zero;
        transform.rotation *= Quaternion.AngleAxis(newThrowOver.x * 10, new Vector3(0, 1, 0));
        CameraCenter.rotation *= Quaternion.AngleAxis(newThrowOver.z * -10, new Vector3(1, 0, 0));
       
        SetWall();

        // Zeroing local Y and Z after all rotations leaves CameraCenter only pitching relative to
        // the root.
        CameraCenter.SetLocalEulerAnglesY(0);
        CameraCenter.SetLocalEulerAnglesZ(0);
    }

    public void SetWall()
    {
        var origin = SingletonMonoBehaviour<DavidController>.Ins.transform.position;
        origin.y += 1;
        var end = SingletonMonoBehaviour<CameraOffset>.Ins.transform.position;
        var theRay = new Ray(origin, end - origin);
        var distance = Vector3.Distance(origin, end);

        // The mask limits the ray to the Wall layer, so other colliders never pull the camera in.
        var mask = 1 << LayerMask.NameToLayer("Wall");
        RaycastHit hit;
        if (Physics.Raycast(theRay, out hit, distance, mask))
        {
            SingletonMonoBehaviour<CameraOffset>.Ins.SetWallPos(hit.point);

            Debug.DrawRay(theRay.origin, theRay.direction, Color.red);
        }
        else
        {
            Debug.DrawRay(theRay.origin, theRay.direction, Color.green);
        }
    }

    private void RotCamera()
    {
        var currentDir = SingletonMonoBehaviour<InputProxy>.Ins.rotateInput.currentDir;
        if (currentDir != Vector3.zero)
        {
            // While aiming, input is scaled by 0.2 and components below 0.05 after scaling are
            // dropped, e.g. 0.2 becomes 0.04 and is zeroed, while 0.5 becomes 0.1 and is kept.
            if (david.Aiming)
            {
                currentDir.x = currentDir.x * 0.2f;
                currentDir.y = currentDir.y * 0.2f;
                currentDir.z = currentDir.z * 0.2f;
                currentDir.x = currentDir.x < 0.05f && currentDir.x > -0.05f ? 0f : currentDir.x;
                currentDir.y = currentDir.y < 0.05f && currentDir.y > -0.05f ? 0f : currentDir.y;
                currentDir.z = currentDir.z < 0.05f && currentDir.z > -0.05f ? 0f : currentDir.z;
            }
            
            // Full input rotates 150 degrees per second.
            transform.rotation *= Quaternion.AngleAxis(currentDir.x * Time.deltaTime * 150, new Vector3(0, 1, 0));
            CameraCenter.rotation *= Quaternion.AngleAxis(currentDir.z * Time.deltaTime * -150, new Vector3(1, 0, 0));
        }
    }

    /// <summary>
    /// Keeps pitch within -50..50 degrees, stored in 0..360 euler form.
    /// </summary>
    private void RotLimit()
    {
        //카메라 X축 회전 제한
        CameraCenter.SetLocalEulerAnglesX(ClampLib(CameraCenter.eulerAngles.x, -50, 50));
    }

    /// <summary>
    /// Maps the angle to -180..180, clamps it between the bounds and maps it back, e.g. 300 becomes
    /// -60, is clamped to -50 and returned as 310, while 20 stays 20.
    /// </summary>
    private float ClampLib(float current_angle, float limit_min, float limit_max)
    {

        var ca = current_angle > 180 ? current_angle - 360 : current_angle;
        var cmin = limit_min > 180 ? limit_min - 360 : limit_min;
        var cmax = limit_max > 180 ? limit_max - 360 : limit_max;

        var da = Mathf.DeltaAngle(ca, cmin);
        var da1 = Mathf.DeltaAngle(ca, limit_max);
        var mix = ca + da;
        var max1 = ca + da1;

        var angle = Mathf.Clamp(ca, mix, max1);
        angle = angle < 0 ? angle + 360f : angle;
        return angle;
    }

    private void FOVLerp()
    {
        float target = targetFOV;
        // The field of view is written only when LerpEx returns a value.
        float? current = MyLib.LerpEx(SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.fieldOfView, target, Time.deltaTime * 10f);
        if (current != null) SingletonMonoBehaviour<LerpCamera>.Ins.thisCamera.fieldOfView = (float)current;
    }

    /// <summary>
    /// Pitch at or below 90 gives its negative, and pitch above 90 maps 300..360 to 60..0, then 10
    /// is added, e.g. 20 gives -10 and 330 gives 40.
    /// </summary>
    private void AimAngle()
    {
        float c = CameraCenter.eulerAngles.x;
        float angle;
        if (c <= 90)
        {
            angle = c * -1;   
        }
        else
        {
            angle = 60 - (c - 300);           
        }

        angle += 10;

        david.Anim.SetFloat("Aim_Angle", angle);
    }

    private void CameraPos()
    {
        SingletonMonoBehaviour<CameraOffset>.Ins.SetDefaultPos();
    }

}
