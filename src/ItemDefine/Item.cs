/*
 * A plain data holder for one item's stats. ItemDefine fills its base table with these and builds
 * level-scaled copies, which the shop panels read.
 */
using UnityEngine;
/// <summary>
///  定義クラス
/// </summary>
public class Item
{
    public string DefaultName { get; set; }
    public int Level { get; set; }
    public float Price { get; set; }
    public float Power { get; set; }
    public float LockOn { get; set; }
    public float Range { get; set; }
    public float AimX { get; set; }
    public float AimY { get; set; }
    public float Interval { get; set; }
    public float VehiclePower { get; set; }
}
