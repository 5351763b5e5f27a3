/*
 * Plays the shop, settings, save and cheat panels through GameTest's commands and checks the
 * printed screen, live components and the save. Saved reads the save straight from the test's
 * prefs file: it finds the line for the game key, unescapes it, Base64-decodes it and deserializes
 * it with BinaryFormatter. This shows what was written to disk, not only what is held in memory.
 * GetRich uses the MoneyMax cheat and waits seven seconds for the coin to reach the counter; most
 * purchase tests depend on it. Restart, from GameTest, replays program start against the same
 * prefs file to check that purchases and settings persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

#pragma warning disable SYSLIB0011

/// <summary>
/// Each test starts a new game with an empty prefs file, so money starts at 0 and all levels at 0.
/// </summary>
public class ShopAndSettingsTests : GameTest
{
    /// <summary>What the screen shows for that text, or null when it is not shown.</summary>
    static string Shown(string screen, string name) => Texts(screen, name).FirstOrDefault();

    /// <summary>
    /// Y takes the second number inside the first parentheses. For a line holding "(12, 658)" it
    /// returns 658.
    /// </summary>
    static float Y(string line) => float.Parse(line.Split('(', ')')[1].Split(',')[1]);

    /// <summary>The save data as the prefs file holds it.</summary>
    SaveData Saved()
    {
        // Single throws unless exactly one prefs line holds the key "Game" plus the game id,
        // followed by a tab.
        string line = File.ReadAllLines(PrefsFile).Single(l => l.StartsWith("Game" + Setting.GameID + "\t"));
        // The value after the tab is URI-escaped Base64, so it is unescaped before decoding.
        byte[] bytes = Convert.FromBase64String(Uri.UnescapeDataString(line.Substring(line.IndexOf('\t') + 1)));
        return (SaveData)new BinaryFormatter().Deserialize(new MemoryStream(bytes));
    }

    /// <summary>Taps MoneyMax and waits for the coin to reach the money counter.</summary>
    void GetRich()
    {
        // Seven seconds covers the coin's flight to the counter. The counter only then shows the
        // full million.
        Assert.Equal("Money 1000000", Shown(Play("click MoneyMax", "wait 7", "screen"), "Money"));
    }

    [Fact]
    public void TheShopSlidesInShowingEachItemAndSlidesOut()
    {
        string moving = Play("wait 1", "click Shop", "wait 0.1", "screen");
        string shop = Play("wait 1", "screen");

        // The panel slides upward into place, so a tenth of a second after opening it sits more
        // than 100 units below where it rests at y 658.
        Assert.True(Y(Lines(moving, "image", "Item.Handgun")[0]) < Y(Lines(shop, "image", "Item.Handgun")[0]) - 100);
        Assert.Equal(658, Y(Lines(shop, "image", "Item.Handgun")[0]));
        Assert.Single(Lines(shop, "image", "Icon.Handgun"));
        Assert.Equal("Handgun icon", Find<ItemDefine>().GetIconFromItemType(ItemType.Handgun).name);
        Assert.Equal("Level0", Shown(shop, "Level.Handgun"));
        Assert.Equal("Handgun", Shown(shop, "Title.Handgun"));
        Assert.StartsWith("Attack 10.0, Lock on 2  / Range 15m, Interval 0.50", Shown(shop, "Info.Handgun"));
        Assert.Equal("800c", Shown(shop, "Price.Handgun"));
        // With no money the buy label reads "-". Once money arrives it becomes "Buy", as checked
        // at the end.
        Assert.Equal("-", Shown(shop, "BuyText.Handgun"));
        Assert.Equal("Speed 80.0", Shown(shop, "Info.Scooter"));
        Assert.Equal("Rocket Launcher", Shown(shop, "Title.RocketLauncher"));
        // The shop lists 14 items, one Buy image each.
        Assert.Equal(14, shop.Split('\n').Count(l => l.StartsWith("image Buy.")));

        Assert.Equal("Buy", Shown(Play("click MoneyMax", "wait 7", "screen"), "BuyText.Handgun"));
        Assert.Empty(Lines(Play("click ShopClose", "wait 1", "screen"), "image", "Item.Handgun"));
    }

    [Fact]
    public void BuyingTakesThePriceRaisesTheLevelFlashesAndSavesAndTooLittleMoneyChangesNothing()
    {
        string poor = Play("wait 1", "click Shop", "wait 1", "click Buy.Handgun", "wait 0.1", "screen");
        // A purchase that cannot be paid for leaves the level, the money and the in-memory save
        // untouched.
        Assert.Equal("Level0", Shown(poor, "Level.Handgun"));
        Assert.Equal("Money 0", Shown(poor, "Money"));
        Assert.Equal(0, SaveDataManager.GetSaveData().ItemLevel[ItemType.Handgun]);

        GetRich();
        var panel = Find<ItemPanelManager>().Panel.GetComponentsInChildren<ItemPanel>().Single(p => p.itemType == ItemType.Handgun);
        Play("click Buy.Handgun", "wait 0.04");
        // 0.04 seconds after buying, the panel flashes to a bright, nearly white colour. After two
        // seconds it settles on HaveColor.
        Assert.True(panel.PanelImage.color.b > 0.95f && panel.PanelImage.color.r > 0.9f);
        string bought = Play("wait 2", "screen");
        Assert.Equal(Find<ItemPanelManager>().HaveColor, panel.PanelImage.color);
        Assert.Equal("Money 999200", Shown(bought, "Money"));
        Assert.Equal("Level1", Shown(bought, "Level.Handgun"));
        // The handgun's price is 800 × (level + 1), so it goes from 800c to 1600c after the first
        // purchase.
        Assert.Equal("1600c", Shown(bought, "Price.Handgun"));
        Assert.Equal("Upgrade", Shown(bought, "BuyText.Handgun"));
        // Saved reads the prefs file, so this checks that the purchase was written out at once,
        // not only held in memory.
        Assert.Equal((1, 999200), (Saved().ItemLevel[ItemType.Handgun], Saved().Coin));

        // Twelve click-and-wait pairs are tried on the katana, but buying stops at level 10. The
        // Price text and Buy button then disappear, so the two extra clicks spend nothing.
        string max = Play(Enumerable.Repeat(new[] { "click Buy.Katana", "wait 0.02" }, 12).SelectMany(c => c).Append("wait 2").Append("screen").ToArray());
        Assert.Equal("Level10", Shown(max, "Level.Katana"));
        Assert.Null(Shown(max, "Price.Katana"));
        Assert.Empty(Lines(max, "image", "Buy.Katana"));
        // The katana's price rises by 500 with each level, so levels 1 to 10 cost 500 × (1 + 2 + …
        // + 10) = 500 × 55 = 27500 in total.
        Assert.Equal("Money " + (999200 - 500 * 55), Shown(max, "Money"));
        Assert.Equal(10, Saved().ItemLevel[ItemType.Katana]);
    }

    [Fact]
    public void ABoughtItemDropsNextToDavidWithItsLevelAndAnItemNotBoughtDoesNot()
    {
        Play("wait 1", "click Shop", "wait 1", "click Item.Handgun", "wait 0.5");
        // Tapping an item that has not been bought drops nothing.
        Assert.Empty(Find<Arms>().GetComponentsInChildren<Arm>());

        GetRich();
        // Buying raises the handgun and scooter to level 1, so the dropped items show "Lv1" in
        // their labels.
        string screen = Play("click Buy.Handgun", "click Buy.Scooter", "click Item.Handgun", "click Item.Scooter", "wait 3", "screen");

        Arm arm = Find<Arms>().GetComponentsInChildren<Arm>().Single();
        Vehicle vehicle = Find<Vehicles>().GetComponentsInChildren<Vehicle>().Single();
        Assert.IsType<Handgun>(arm);
        Assert.IsType<Scooter>(vehicle);
        foreach (Component item in new Component[] { arm, vehicle })
        {
            Vector3 p = item.transform.position;
            // Each item appears 0.5 to 2 metres from the origin, where David starts, and lies
            // still.
            Assert.InRange(new Vector2(p.x, p.z).magnitude, 0.5f, 2f);
            Assert.Equal(Vector3.zero, item.GetComponent<Rigidbody>().velocity);
        }
        Assert.InRange(arm.transform.position.y, 0, 0.2f);
        Assert.Contains("Handgun Lv1", screen);
        Assert.Contains("Scooter Lv1", screen);
    }

    [Fact]
    public void TheSettingsPanelShowsTheSavedChoicesAppliesAToggleAtOnceAndSavesOnClose()
    {
        string open = Play("wait 1", "click Setting", "wait 1", "screen");
        foreach (string on in new[] { "Resolution.High", "CityLodLevel.Low", "EnemyLodLevel.Low", "Sea.Low", "Shadow.Low", "Sky.High", "EnemyAmount.Middle", "ItemAmount.Middle", "Rag.Middle" })
            Assert.EndsWith(" on", Lines(open, "image", on).Single());
        // Nine options start on and the other sixteen option images start off. Option images are
        // the ones with a dot in their name.
        Assert.Equal(16, open.Split('\n').Count(l => l.StartsWith("image ") && l.Split(' ')[1].Contains('.') && l.EndsWith(" off")));

        // Sea.High is clicked twice to show that clicking a chosen option keeps it chosen rather
        // than toggling it off.
        string changed = Play("click Sea.High", "click Sea.High", "click Shadow.High", "click Sky.Low", "click Resolution.Full", "click CityLodLevel.High",
            "click EnemyAmount.High", "click ItemAmount.Low", "click Rag.Low", "click EnemyLodLevel.High", "wait 0.1", "screen");
        Assert.EndsWith(" off", Lines(changed, "image", "Resolution.High").Single());
        Assert.EndsWith(" on", Lines(changed, "image", "Resolution.Full").Single());
        Assert.EndsWith(" off", Lines(changed, "image", "Sea.Low").Single());
        Assert.EndsWith(" on", Lines(changed, "image", "Sea.High").Single());
        Assert.Single(Lines(changed, "object", "WaterPro"));
        Assert.Empty(Lines(changed, "object", "WaterBasic"));
        // Resolution Full sets the screen to 1920x1080, Shadow High gives all shadows out to 100,
        // and Sky Low clears the camera to a plain colour.
        Assert.Equal((1920, 1080), (UnityEngine.Screen.width, UnityEngine.Screen.height));
        Assert.Equal((ShadowQuality.All, 100f), (QualitySettings.shadows, QualitySettings.shadowDistance));
        Assert.Equal(CameraClearFlags.Color, Find<LerpCamera>().thisCamera.clearFlags);
        Assert.False(Find<You>().LowPerformance);
        Assert.Equal(30, Find<EnemyAmount>().MaxEnemyAmount);
        Assert.Equal(5, Find<ItemAmount>().MaxItemAmount);
        Assert.Equal(SettingType.Low, Find<RagSetting>().RagSettingQuality);
        // Every shared animated mesh, inactive ones included, switches to its LOD0 mesh.
        Assert.All(Find<ShareAnimHolder>().GetComponentsInChildren<SkinnedMeshRenderer>(true), s => Assert.EndsWith("LOD0", s.sharedMesh.name));

        // Choices take effect at once but are saved only when the panel closes, so the save still
        // holds Sea Low until SettingClose.
        Assert.Equal(SettingType.Low, Saved().Setting[SettingGroupType.Sea]);
        Assert.Empty(Lines(Play("click SettingClose", "wait 1", "screen"), "image", "Sea.High"));
        Assert.Equal(SettingType.High, Saved().Setting[SettingGroupType.Sea]);
        Assert.Equal(SettingType.Full, Saved().Setting[SettingGroupType.Resolution]);
    }

    [Fact]
    public void AFirstStartGetsTheDefaultsAndANewStartShowsWhatWasBoughtAndSet()
    {
        SaveData first = SaveDataManager.GetSaveData();
        Assert.Equal(0, first.Coin);
        Assert.All(Enum.GetValues<ItemType>(), t => Assert.Equal(0, first.ItemLevel[t]));
        // The expected defaults are listed in the order of the SettingGroupType enum values.
        Assert.Equal(new[] { SettingType.High, SettingType.Low, SettingType.Low, SettingType.Low, SettingType.Low, SettingType.High, SettingType.Middle, SettingType.Middle, SettingType.Middle },
            Enum.GetValues<SettingGroupType>().Select(g => first.Setting[g]));

        Play("wait 1");
        GetRich();
        Play("click Shop", "wait 1", "click Buy.Handgun", "click ShopClose", "click Setting", "wait 1", "click Sea.High", "click SettingClose", "wait 1");
        // Restart keeps the prefs file, so the money, level and Sea choice below must come from
        // the saved data.
        Restart();

        string screen = Play("wait 1", "click Shop", "click Setting", "wait 1", "screen");
        Assert.Equal("Money 999200", Shown(screen, "Money"));
        Assert.Equal("Level1", Shown(screen, "Level.Handgun"));
        Assert.EndsWith(" on", Lines(screen, "image", "Sea.High").Single());
        Assert.Single(Lines(screen, "object", "WaterPro"));
    }

    [Fact]
    public void SaveDataHoldingAnyOtherTypeIsRefused()
    {
        // Each payload is a valid BinaryFormatter stream of a type other than SaveData. Clearing
        // Initialized makes the next GetSaveData read and deserialize the stored value again.
        foreach (object other in new object[] { new Version(1, 2), new List<DateTime> { DateTime.Now }, new Dictionary<ItemType, Version>() })
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, other);
            PlayerPrefs.SetString("Game" + Setting.GameID, Convert.ToBase64String(stream.ToArray()));
            SaveDataManager.Initialized = false;

            Assert.Throws<SerializationException>(() => SaveDataManager.GetSaveData());
        }
    }

    [Fact]
    public void AnItemsStatsGrowWithItsLevelUpToTheCapsAndTheIntervalFloor()
    {
        var define = Find<ItemDefine>();
        foreach (int level in new[] { 0, 1 })
        {
            Item item = define.GetItemConsiderLevel(ItemType.Handgun, level);
            // Levels 0 and 1 share the base stats, and only the price rises with the level.
            Assert.Equal((800f * (level + 1), 10f, 15f, 0.5f, 2f, 100f, 100f), (item.Price, item.Power, item.Range, item.Interval, item.LockOn, item.AimX, item.AimY));
        }
        Item third = define.GetItemConsiderLevel(ItemType.Handgun, 3);
        Assert.Equal(3, third.Level);
        Assert.Equal(3200f, third.Price);
        // From level 1, each further level multiplies the stats by a fixed factor: power by 1.2,
        // range by 1.1, interval by 0.9, lock-on by 1.2 and aim by 1.15. Level 3 is two steps up,
        // so power is 10 × 1.2 × 1.2 = 14.4 and the interval is 0.5 × 0.81 = 0.405.
        Assert.Equal(14.4f, third.Power, 3);
        Assert.Equal(18.15f, third.Range, 3);
        Assert.Equal(0.405f, third.Interval, 3);
        Assert.Equal(2.88f, third.LockOn, 3);
        Assert.Equal(132.25f, third.AimX, 3);
        // The scooter's power at level 3 is 320, four times the speed of 80 that the shop shows at
        // level 0.
        Assert.Equal(320f, define.GetItemConsiderLevel(ItemType.Scooter, 3).VehiclePower);

        Item katana = define.GetItemConsiderLevel(ItemType.Katana, 10);
        // These values show stats held at a fixed limit, not following growth: the katana's aim at
        // level 10, the 0.1 interval of the rifle and golf club, and the revolver's interval at
        // level 12.
        Assert.Equal((1000f, 800f), (katana.AimX, katana.AimY));
        Assert.Equal(0.1f, define.GetItemConsiderLevel(ItemType.AssaultRifle, 10).Interval);
        Assert.Equal(0.1f, define.GetItemConsiderLevel(ItemType.GolfClub, 1).Interval);
        Assert.Equal(1f / 3f, define.GetItemConsiderLevel(ItemType.Revolver, 12).Interval, 5);
        // The handgun has not reached its floor by level 10, so its interval is still 0.5 × 0.9^9,
        // nine steps above level 1.
        Assert.Equal(0.5f * Mathf.Pow(0.9f, 9), define.GetItemConsiderLevel(ItemType.Handgun, 10).Interval, 5);
    }

    [Fact]
    public void EachSettingGivesItsGroupsValueAndTheScreenItsSize()
    {
        Play("wait 1");
        // Full differs from High only in screen size.
        var amounts = new (string setting, int enemies, int items, int lod, SettingType rag, int width, int height)[]
        {
            ("Low", 10, 5, 2, SettingType.Low, 853, 480),
            ("Middle", 20, 10, 1, SettingType.Middle, 1137, 640),
            ("High", 30, 20, 0, SettingType.High, 1706, 960),
            ("Full", 30, 20, 0, SettingType.High, 1920, 1080),
        };
        foreach (var a in amounts)
        {
            // Each component's ValueChanged is called directly with the option name, without
            // clicking through the panel.
            Find<EnemyAmount>().ValueChanged(a.setting);
            Find<ItemAmount>().ValueChanged(a.setting);
            Find<EnemyLodLevel>().ValueChanged(a.setting);
            Find<RagSetting>().ValueChanged(a.setting);
            Find<ResolutionSetting>().ValueChanged(a.setting);
            Assert.Equal((a.enemies, a.items, a.lod, a.rag), (Find<EnemyAmount>().MaxEnemyAmount, Find<ItemAmount>().MaxItemAmount, Find<EnemyLodLevel>().level, Find<RagSetting>().RagSettingQuality));
            Assert.Equal((a.width, a.height), (UnityEngine.Screen.width, UnityEngine.Screen.height));
        }
        Find<ShadowSetting>().ValueChanged("Middle");
        // Middle shadows keep every shadow at half High's distance with low resolution. Low turns
        // shadows off.
        Assert.Equal((ShadowQuality.All, 50f, ShadowResolution.Low), (QualitySettings.shadows, QualitySettings.shadowDistance, QualitySettings.shadowResolution));
        Find<ShadowSetting>().ValueChanged("Low");
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Find<SkyBoxSetting>().ValueChanged("High");
        Assert.Equal(CameraClearFlags.Skybox, Find<LerpCamera>().thisCamera.clearFlags);
    }

    [Fact]
    public void ResetFadesInClearsTheWorldPutsDavidBackAndFadesOut()
    {
        Play("wait 1");
        GetRich();
        Play("click Shop", "wait 1", "click Buy.Handgun", "click Buy.Scooter", "click Item.Handgun", "click Item.Scooter", "click ShopClose", "wait 1");
        Enemy enemy = Find<Enemy>();
        // A dead enemy leaves DeadLock objects in World, and the rocket sits 50 metres up under
        // World. Reset must clear both, and must also restore the lowered Hp and David's position.
        enemy.Die();
        var rocket = UnityEngine.Object.Instantiate(Find<PrefabManager>().RocketAmmo, new Vector3(0, 50, 0), Quaternion.Euler(-90, 0, 0));
        rocket.transform.SetParent(Find<World>().transform);
        Find<DavidController>().Hp = 30;
        Play("drag Move 150 0", "wait 1", "drop Move");
        Assert.True(Find<DavidController>().transform.position.magnitude > 1);
        Assert.NotEmpty(Find<World>().GetComponentsInChildren<DeadLock>());

        string fading = Play("click Reset", "wait 0.3", "screen");
        Assert.Equal("Resetting", Shown(fading, "ResetHint"));
        Image panel = Find<Reset>().Panel;
        // At 0.3 seconds the panel is partway through its fade-in, neither clear nor opaque.
        Assert.InRange(panel.color.a, 0.2f, 0.8f);

        string done = Play("wait 2", "screen");
        Assert.Null(Shown(done, "ResetHint"));
        Assert.False(panel.gameObject.activeSelf);
        Assert.Empty(Find<Arms>().GetComponentsInChildren<Arm>());
        Assert.Empty(Find<Vehicles>().GetComponentsInChildren<Vehicle>());
        Assert.Empty(Find<World>().GetComponentsInChildren<DeadLock>());
        Assert.Empty(Find<World>().GetComponentsInChildren<TankAmmo>());
        // Unity's == treats destroyed objects as null, which is how their removal is checked here.
        Assert.True(enemy == null && rocket == null);
        Assert.True(Find<DavidController>().transform.position.magnitude < 0.01f);
        Assert.Equal("Health 100.0", Shown(done, "HpText"));
    }

    [Fact]
    public void TheCheatsGiveMoneyWarpWipeTheSaveAndTurnAdsOffAndOn()
    {
        string flying = Play("wait 1", "click MoneyMax", "wait 0.1", "screen");
        Assert.Equal("+1000000", Shown(flying, "Coin(Clone)"));
        Assert.Equal("Money 1000000", Shown(Play("wait 7", "screen"), "Money"));

        Play("click Warp", "wait 0.1");
        // Warp switches between (400, 0, 0) and the origin on each click.
        Assert.Equal(new Vector3(400, 0, 0), Find<DavidController>().transform.position);
        Play("click Warp", "wait 0.1");
        Assert.Equal(Vector3.zero, Find<DavidController>().transform.position);

        Play("click Shop", "wait 1", "click Buy.Handgun", "click ResetData", "wait 0.3");
        // ResetData fades in SceneMove's mask and reloads. By 1.5 seconds later the game is back
        // with no money, no levels and the loading text gone.
        Assert.InRange(Find<SceneMove>().Mask.color.a, 0.2f, 0.8f);
        string reloaded = Play("wait 1.5", "click Shop", "wait 1", "screen");
        Assert.Equal("Money 0", Shown(reloaded, "Money"));
        Assert.Equal("Level0", Shown(reloaded, "Level.Handgun"));
        Assert.Null(Shown(reloaded, "LoadText"));
        Assert.Equal((0, 0), (Saved().ItemLevel[ItemType.Handgun], Saved().Coin));

        // After one click the AdToggle image shows on while AdEnable is false. A second click
        // turns ads back on.
        Assert.EndsWith(" on", Lines(Play("click AdToggle", "screen"), "image", "AdToggle").Single());
        Assert.False(Find<admob>().AdEnable);
        Play("click AdToggle");
        Assert.True(Find<admob>().AdEnable);
    }

    [Fact]
    public void TheShopAndSettingsDimTheGameBehindTheirPanelsWithTheMaskThatFadesOutOnClose()
    {
        foreach (var (open, panel, close) in new[] { ("Shop", "ItemPanel", "ShopClose"), ("Setting", "SettingPanel", "SettingClose") })
        {
            string[] shown = Play("wait 1", "click " + open, "wait 1", "screen").Split('\n');
            // The mask fills the 1706x960 screen and is listed before its panel, so the panel is
            // shown over the dimmed game.
            int mask = Array.FindIndex(shown, l => l.StartsWith("image MaskPanel "));
            Assert.EndsWith(" size 1706x960", shown[mask]);
            Assert.True(mask < Array.FindIndex(shown, l => l.StartsWith("image " + panel + " ")));
            Assert.Equal(Find<MaskPanel>().ShowColor, Find<MaskPanel>().Panel.color);

            Play("click " + close, "wait 0.1");
            // A tenth of a second after closing, the mask is fading, with alpha between 0.01 and
            // 0.55. After a further second it has gone from the screen.
            Assert.InRange(Find<MaskPanel>().Panel.color.a, 0.01f, 0.55f);
            Assert.Empty(Lines(Play("wait 1", "screen"), "image", "MaskPanel"));
        }
    }
}
