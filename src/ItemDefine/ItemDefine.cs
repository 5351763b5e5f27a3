/*
 * Holds the shop catalogue: a table of base stats per ItemType, plus icon sprites and prefabs
 * assigned in the inspector. Define fills the table, and Initialize runs it once behind a flag.
 * GetItemConsiderLevel calls Initialize before building a fresh Item scaled to a level, so callers
 * need no setup order. GetIconFromItemType and GetPrefab map an ItemType to the matching sprite or
 * prefab field and return null for any type they don't list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDefine : SingletonMonoBehaviour<ItemDefine>
{
    /// <summary>
    /// Icon sprites that GetIconFromItemType picks by ItemType.
    /// </summary>
    public Sprite Icon_AssaultRifle;
    public Sprite Icon_FlameThrower;
    public Sprite Icon_GolfClub;
    public Sprite Icon_Handgun;
    public Sprite Icon_Katana;
    public Sprite Icon_Revolver;
    public Sprite Icon_RocketLauncher;
    public Sprite Icon_ShotGun;
    public Sprite Icon_Sniper;
    public Sprite Icon_Taser;
    public Sprite Icon_AirPlane;
    public Sprite Icon_Scooter;
    public Sprite Icon_Truck;
    public Sprite Icon_Tank;

    /// <summary>
    /// Prefabs that GetPrefab returns by ItemType.
    /// </summary>
    public GameObject AssaultRifle;
    public GameObject FlameThrower;
    public GameObject GolfClub;
    public GameObject Handgun;
    public GameObject Katana;
    public GameObject Revolver;
    public GameObject RocketLauncher;
    public GameObject ShotGun;
    public GameObject Sniper;
    public GameObject Taser;
    public GameObject AirPlane;
    public GameObject Scooter;
    public GameObject Truck;
    public GameObject Tank;

    /// <summary>
    /// Base stats keyed by ItemType, null until Define runs. Level scaling works on copies, so
    /// these entries are not changed after Define.
    /// </summary>
    public Dictionary<ItemType, Item> ItemDics;
    /// <summary>
    /// Set after the first Define, so later Initialize calls return at once.
    /// </summary>
    public bool Initialized;
    public void Initialize() {
        if (Initialized)
        {
            return;
        }
        Define();
        Initialized = true;
    }
    /// <summary>
    /// アイテムクラス初期化
    /// </summary>
    public void Define()
    {
        // Builds a new dictionary on each call, so calling Define again replaces the table rather
        // than merging into it.
        ItemDics = new Dictionary<ItemType, Item>();

        ItemDics[ItemType.AssaultRifle] 
            = new Item()
            { DefaultName = "Assault Rifle"
            , Interval = 0.2f, Price = 7000f, Power = 10, LockOn = 3, Range = 40
            , AimX = 200, AimY = 200, VehiclePower = 0 };
        ItemDics[ItemType.FlameThrower] 
            = new Item() { 
                DefaultName = "FlameThrower"
                , Interval = 0.4f, Price = 4500f, Power = 20, LockOn = 3, Range = 10
                , AimX = 150, AimY = 150, VehiclePower = 0 };
        // GolfClub and Katana set no Interval, so it stays 0 here. GetItemConsiderLevel later
        // raises it to its 0.1 floor.
        ItemDics[ItemType.GolfClub] 
            = new Item() { 
                DefaultName = "GolfClub"
                , Price = 200f, Power = 40, LockOn = 2, Range = 5
                , AimX = 600, AimY = 600, VehiclePower = 0 };
        ItemDics[ItemType.Handgun]
            = new Item()
            { DefaultName = "Handgun"
            , Interval = 0.5f, Price = 800, Power = 10, LockOn = 2, Range = 15
            , AimX = 100, AimY = 100, VehiclePower = 0
            };
        ItemDics[ItemType.Katana] 
            = new Item()
            { DefaultName = "Katana"
            , Price = 500f, Power = 60, LockOn = 2, Range = 7
            , AimX = 600, AimY = 600, VehiclePower = 0
            };
        ItemDics[ItemType.Revolver]
            = new Item()
            { DefaultName = "Revolver"
            , Interval = 1f, Price = 2000, Power = 25, LockOn = 3, Range = 15
            , AimX = 250, AimY = 250, VehiclePower = 0};
        ItemDics[ItemType.RocketLauncher] 
            = new Item()
            { DefaultName = "Rocket Launcher"
            , Interval = 1.5f, Price = 15000, Power = 100, LockOn = 2, Range = 100
            , AimX = 250, AimY = 250, VehiclePower = 0
            };
        ItemDics[ItemType.ShotGun] 
            = new Item()
            { DefaultName = "ShotGun"
            , Interval = 1.5f,Price = 3000f, Power = 40, LockOn = 2, Range = 20
            , AimX = 450, AimY = 450, VehiclePower = 0
            };
        ItemDics[ItemType.Sniper] 
            = new Item()
            { DefaultName = "Sniper Rifle"
            , Interval = 1f, Price = 8000, Power = 100, LockOn = 2, Range = 100
            , AimX = 50, AimY = 50, VehiclePower = 0 };
        ItemDics[ItemType.Taser]
            = new Item()
            { DefaultName = "Taser"
            ,Interval = 0.2f, Price = 5000, Power = 30, LockOn = 5, Range = 5
            , AimX = 250, AimY = 250, VehiclePower = 0
            };
        // These vehicles set only name, price and VehiclePower, so their weapon stats stay at 0 at
        // every level.
        ItemDics[ItemType.AirPlane] = new Item() { DefaultName = "AirPlane", Price = 30000f ,VehiclePower = 400 };
        ItemDics[ItemType.Scooter] = new Item() { DefaultName = "Scooter", Price = 1500f ,VehiclePower = 80 };
        ItemDics[ItemType.Truck] = new Item() { DefaultName = "Truck", Price = 10000f ,VehiclePower = 100 };
        // Tank is the one entry carrying both weapon stats and VehiclePower.
        ItemDics[ItemType.Tank]
               = new Item()
               { DefaultName = "Tank"
               , Interval = 1f, Price = 25000, Power = 1000, LockOn = 1, Range = 150
               , AimX = 200, AimY = 200, VehiclePower = 200 };
    }
    /// <summary>
    /// レベルに応じたパラメータを
    /// </summary>
    public Item GetItemConsiderLevel(ItemType itemType, int level)
    {
        // Builds the table lazily. A type missing from the table makes the indexer below throw
        // KeyNotFoundException.
        Initialize();
        // Copies each base field into a new Item, so the scaling below leaves the shared table
        // untouched.
        Item item = new Item()
        {   
            Level=level,
            DefaultName=ItemDics[itemType].DefaultName,
            Interval = ItemDics[itemType].Interval
        ,Price = ItemDics[itemType].Price
        ,Power = ItemDics[itemType].Power
        ,LockOn = ItemDics[itemType].LockOn
        ,Range =ItemDics[itemType].Range
        ,AimX = ItemDics[itemType].AimX
        , AimY = ItemDics[itemType].AimY
        ,VehiclePower = ItemDics[itemType].VehiclePower
        };
        // Price grows linearly as base × (level + 1). Handgun's 800 gives 800 at level 0, 1600 at
        // level 1 and 3200 at level 3.
        item.Price += item.Price * level;
        item.Level = level;
        // Overrides the table's LockOn, so every type starts the loop from 2 whatever its entry
        // says.
        item.LockOn = 2;
        // Runs level − 1 times, so levels 0 and 1 keep base stats. Each pass compounds: Interval
        // ×0.9, Power ×1.2, Range ×1.1, LockOn ×1.2, Aim ×1.15, VehiclePower ×2. Handgun at level
        // 3 goes Power 10→12→14.4, Interval 0.5→0.45→0.405 and LockOn 2→2.4→2.88. Scooter's
        // VehiclePower goes 80→160→320.
        for (int i = 1; i < level; i ++)
        {
            item.Interval *= 0.9f;
            item.Power += item.Power * 0.2f;
            item.Range += item.Range * 0.1f;
            item.LockOn += item.LockOn * 0.2f;
            item.AimX += item.AimX * 0.15f;
            item.AimY += item.AimY * 0.15f;
            item.VehiclePower += item.VehiclePower * 1f;
        }
        // Caps the aim at width 1000 and height 800. GolfClub at level 5 reaches 600 × 1.15⁴ ≈
        // 1049 on both axes and ends at 1000 × 800.
        if (item.AimX > 1000f)
        {
            item.AimX = 1000f;
        }
        if (item.AimY > 800f)
        {
            item.AimY = 800f;
        }
        // Two floors apply in turn: 0.1 seconds, then a third of the base interval. Rocket
        // Launcher's 1.5 gives a floor of 0.5. Assault Rifle's 0.2 gives about 0.067, so its 0.1
        // floor is the one that holds.
        if (item.Interval <= 0.1f)
        {
            item.Interval = 0.1f;
        }
        if (item.Interval <= ItemDics[itemType].Interval / 3f)
        {
            item.Interval = ItemDics[itemType].Interval / 3f;
        }
        return item;
    }
    /// <summary>
    /// 画像を取得
    /// </summary>
    public Sprite GetIconFromItemType(ItemType it) {
        // A chain of equality checks from ItemType to the matching sprite field.
        if (it == ItemType.AssaultRifle)
        {
            return Icon_AssaultRifle;
        }

        if (it == ItemType.FlameThrower)
        {
            return Icon_FlameThrower;
        }
        if (it == ItemType.GolfClub)
        {
            return Icon_GolfClub;
        }
        if (it == ItemType.Handgun)
        {
            return Icon_Handgun;
        }
        if (it == ItemType.Katana)
        {
            return Icon_Katana;
        }
        if (it == ItemType.Revolver)
        {
            return Icon_Revolver;
        }
        if (it == ItemType.RocketLauncher)
        {
            return Icon_RocketLauncher;
        }
        if (it == ItemType.ShotGun)
        {
            return Icon_ShotGun;
        }
        if (it == ItemType.Sniper)
        {
            return Icon_Sniper;
        }
        if (it == ItemType.Taser)
        {
            return Icon_Taser;
        }
        if (it == ItemType.AirPlane)
        {
            return Icon_AirPlane;
        }
        if (it == ItemType.Scooter)
        {
            return Icon_Scooter;
        }
        if (it == ItemType.Truck)
        {
            return Icon_Truck;
        }
        if (it == ItemType.Tank)
        {
            return Icon_Tank;
        }
        // Reached for any type not listed above.
        return null;
    }
    /// <summary>
    /// 武器Prefab取得機構
    /// </summary>
    public GameObject GetPrefab(ItemType it)
    {
        // Same mapping as GetIconFromItemType but to prefab fields. ItemPanel.TapPanel
        // instantiates the result rather than using the prefab itself.
        if (it == ItemType.AssaultRifle)
        {
            return AssaultRifle;
        }

        if (it == ItemType.FlameThrower)
        {
            return FlameThrower;
        }
        if (it == ItemType.GolfClub)
        {
            return GolfClub;
        }
        if (it == ItemType.Handgun)
        {
            return Handgun;
        }
        if (it == ItemType.Katana)
        {
            return Katana;
        }
        if (it == ItemType.Revolver)
        {
            return Revolver;
        }
        if (it == ItemType.RocketLauncher)
        {
            return RocketLauncher;
        }
        if (it == ItemType.ShotGun)
        {
            return ShotGun;
        }
        if (it == ItemType.Sniper)
        {
            return Sniper;
        }
        if (it == ItemType.Taser)
        {
            return Taser;
        }
        if (it == ItemType.AirPlane)
        {
            return AirPlane;
        }
        if (it == ItemType.Scooter)
        {
            return Scooter;
        }
        if (it == ItemType.Truck)
        {
            return Truck;
        }
        if (it == ItemType.Tank)
        {
            return Tank;
        }
        // Null for any type not listed above.
        return null;
    }
}
