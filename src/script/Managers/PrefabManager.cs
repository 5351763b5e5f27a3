/*
 * A singleton whose public GameObject fields hold prefabs, reached through PrefabManager.Ins.
 */
using UnityEngine;

public class PrefabManager : SingletonMonoBehaviour<PrefabManager>
{
    public GameObject InfoText;
    public GameObject TakeImage;
    public GameObject Blood;
    public GameObject DamageText;
    public GameObject Coin;
    public GameObject SniperTrail;
    public GameObject RocketAmmo;
}
