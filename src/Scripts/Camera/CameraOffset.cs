/*
 * Captures the transform's local position in Start as LocalDefaultPos, then moves the transform
 * back to it, to it plus a per-axis offset, or to a given world point.
 */
using UnityEngine;

public class CameraOffset : SingletonMonoBehaviour<CameraOffset>
{
    public Vector3 LocalDefaultPos;
    private void Start()
    {
        LocalDefaultPos = transform.localPosition;
    }

    public void SetDefaultPos()
    {
        transform.SetLocalPosition(LocalDefaultPos.x, LocalDefaultPos.y, LocalDefaultPos.z);
    }

    public void SetWallPos(Vector3 pos)
    {
        transform.position = pos;
    }

    public void SetOffcetPos(float x, float y, float z)
    {
        transform.SetLocalPosition(LocalDefaultPos.x + x, LocalDefaultPos.y + y, LocalDefaultPos.z + z);
    }
}
