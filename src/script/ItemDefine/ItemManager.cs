/*
 * Tracks the weapons and vehicles in the scene in the order they were added. Each time the
 * interval check passes, it trims each list toward ItemAmount's maximum by destroying its oldest
 * entry. Arms and vehicles join and leave through the Add and Remove methods, and Initialize and
 * Clear replace both lists with empty ones.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 場にある武器と車両のGameObjectの参照
/// </summary>
public class ItemManager : SingletonMonoBehaviour<ItemManager>
{
    public bool Initialized;
    public UpdateInterval ui = new UpdateInterval(0.1f,0);
    public List<Vehicle> vehicles = new List<Vehicle>();
    public List<Arm> arms = new List<Arm>();
    protected override void Awake()
    {
        base.Awake();
    }
    public void Initialize() {
        if (Initialized) {
            return;
        }
        vehicles = new List<Vehicle>();
        arms = new List<Arm>();
        Clear();
        Initialized = true;
    }
    /// <summary>
    /// 武器と車両の参照リストを空にする
    /// </summary>
    public void Clear()
    {
        vehicles=new List<Vehicle>();
        arms = new List<Arm>();
    }
    public void AddArm(Arm arm) {
        arms.Add(arm);
    }
    public void AddVehicle(Vehicle vehicle)
    {
        vehicles.Add(vehicle);
    }
    public void RemoveVehicle(Vehicle vehicle)
    {
        if (vehicles.Contains(vehicle)){
            vehicles.Remove(vehicle);
        }
    }
    public void RemoveArm(Arm arm)
    {
        if (arms.Contains(arm))
        {
            arms.Remove(arm);
        }
    }
    void Update()
    {
        if (!ui.IsTimeHasCome(Time.deltaTime))
        {
            return;
        }
        //もし武器が所持上限数を超えていたら古いものから消去
        if (ItemAmount.Ins.MaxItemAmount < arms.Count)
        {
            // The held arm is never removed here: when it is the oldest, the second-oldest goes
            // instead. Only one arm leaves per check, so a list three over the limit needs three
            // checks.
            if (arms[0] != ArmManager.Ins.currentArm)
            {
                if (arms[0].gameObject != null) { 
                    Destroy(arms[0].gameObject);
                }
                arms.RemoveAt(0);
            }
            else {
                if (arms[1].gameObject != null)
                {
                    Destroy(arms[1].gameObject);
                }
                    arms.RemoveAt(1);
            }
        }
        //もし車両が所持上限数を超えていたら古いものから消去
        if (ItemAmount.Ins.MaxItemAmount < vehicles.Count)
        {
            // An entry that is null or already destroyed is just dropped from the list; otherwise
            // its object is destroyed first.
            if (vehicles[0] != null && vehicles[0].gameObject != null)
            {
                if (vehicles[0].gameObject != null)
                {
                    Destroy(vehicles[0].gameObject);
                }
                vehicles.RemoveAt(0);
            }
            else {
                vehicles.RemoveAt(0);
            }
        }
    }
}
