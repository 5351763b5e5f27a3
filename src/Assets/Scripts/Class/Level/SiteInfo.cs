/*
 * Serializable holder for a site's size, distance and maximum lock-on count, set through the
 * constructor and changeable through properties.
 */
using UnityEngine;

[System.Serializable]
public class SiteInfo
{
    public SiteInfo(Vector2 Size, float Distance, int MaxLockOn)
    {
        this.Size = Size;
        this.Distance = Distance;
        this.MaxLockOn = MaxLockOn;
    }
    public Vector2 Size { get; set; }
    public float Distance { get; set; }
    public int MaxLockOn { get; set; }
}
