/*
 * Small helpers with no state. LerpEx steps a value toward a target and gives null on arrival. The
 * transform extensions change one coordinate of a position or Euler angle and keep the other two.
 * FindDeep searches a transform's descendants by name, depth first.
 */
using UnityEngine;

public static class MyLib
{
    /// <summary>
    /// The lerped value, or null once a is close enough to b.
    /// </summary>
    public static float? LerpEx(float a, float b, float t)
    {
        // The 0.01 cutoff means, for example, that a = 5 and b = 5.005 give null, so a non-null
        // result means b is not yet reached.
        if (Mathf.Abs(a - b) < 0.01f)
        {
            return null;
        }
        return Mathf.Lerp(a, b, t);
    }
}

public static class TransformExtensions
{
    public static void SetLocalPosition(this Transform transform, float x, float y, float z)
    {
        transform.localPosition = new Vector3(x, y, z);
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        // Vector3 is a struct, so the position is copied, edited and assigned back; assigning
        // transform.position.y directly does not compile.
        Vector3 p = transform.position;
        p.y = y;
        transform.position = p;
    }

    public static void SetEulerAnglesY(this Transform transform, float y)
    {
        Vector3 e = transform.eulerAngles;
        e.y = y;
        transform.eulerAngles = e;
    }

    public static void SetLocalEulerAnglesX(this Transform transform, float x)
    {
        Vector3 e = transform.localEulerAngles;
        e.x = x;
        transform.localEulerAngles = e;
    }

    public static void SetLocalEulerAnglesY(this Transform transform, float y)
    {
        Vector3 e = transform.localEulerAngles;
        e.y = y;
        transform.localEulerAngles = e;
    }

    public static void SetLocalEulerAnglesZ(this Transform transform, float z)
    {
        Vector3 e = transform.localEulerAngles;
        e.z = z;
        transform.localEulerAngles = e;
    }

    /// <summary>
    /// The first descendant of that name, searched depth first.
    /// </summary>
    public static Transform FindDeep(this Transform transform, string name)
    {
        // Each child is matched before its own subtree, so a deep match under an earlier child
        // beats a later sibling.
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindDeep(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
