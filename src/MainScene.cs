/*
 * Builds the main scene in code. RegisterResources registers two input images with Host; Build
 * then makes the ground, the building, the world, David, the camera rig, the managers, the canvas
 * UI and the template objects, filling each component's fields as it goes. Build first resets the
 * shared static state that the later helpers read: the inactive Prefabs root, the outline
 * material, the enemy animator controller and the enemy mesh cache. Those helpers therefore must
 * run only from inside Build. The layout helpers build on each other, from Obj and Ui up through
 * Model, Img, Label, Btn and Hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Vehicles.Car;
using UnityStandIn;

/// <summary>
/// The scene "MainScene" as the Unity project held it, built in code: every object, prefab, animation
/// controller and UI binding that the scripts expect. Art is blank placeholders with names.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Anchor points in normalised parent coordinates: (0.5, 0.5) is the middle, (0, 1) the
    /// top-left corner and (1, 1) the top-right corner.
    /// </summary>
    static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
    static readonly Vector2 TopLeft = new Vector2(0, 1);
    static readonly Vector2 TopRight = new Vector2(1, 1);

    /// <summary>
    /// Root of every template object. Build creates it and sets it inactive, so anything parented
    /// under it stays inactive in the hierarchy.
    /// </summary>
    static Transform prefabs;
    /// <summary>
    /// One outline material, handed to every enemy's EnemyAnim.
    /// </summary>
    static Material outLine;
    /// <summary>
    /// Shared by each enemy template's animator and by every ShareAnim. Build sets it before either
    /// is made.
    /// </summary>
    static RuntimeAnimatorController enemyController;
    /// <summary>
    /// Holds three LOD meshes per enemy kind, so an enemy template and its ShareAnims use the same
    /// Mesh objects.
    /// </summary>
    static readonly Dictionary<EnemyType, List<Mesh>> enemyMeshes = new Dictionary<EnemyType, List<Mesh>>();
    /// <summary>
    /// Box size per enemy kind, as width, height and length. It sizes each kind's collider, mesh
    /// bounds, bones and info point. BuildShareAnims looks up every EnemyType value here, and the
    /// dictionary indexer throws KeyNotFoundException for a kind that is missing.
    /// </summary>
    static readonly Dictionary<EnemyType, Vector3> enemySizes = new Dictionary<EnemyType, Vector3>
    {
        { EnemyType.Cheetah, new Vector3(0.6f, 1f, 1.6f) },
        { EnemyType.Giraffe, new Vector3(1f, 4.5f, 2f) },
        { EnemyType.Gorilla, new Vector3(1.2f, 1.8f, 1.2f) },
        { EnemyType.Hyena, new Vector3(0.6f, 0.9f, 1.3f) },
        { EnemyType.Robo, new Vector3(1f, 2.5f, 1f) },
        { EnemyType.Creature, new Vector3(2f, 3f, 3f) },
        { EnemyType.Monster, new Vector3(3f, 6f, 3f) },
        { EnemyType.Man, new Vector3(0.6f, 1.8f, 0.4f) },
        { EnemyType.Trex, new Vector3(3f, 5f, 8f) },
        { EnemyType.Shark, new Vector3(1.5f, 1.5f, 5f) },
    };

    /// <summary>
    /// Registers the two input images under their own names. Both are made with no parent; the
    /// centre image is 120 square and the outer one 300 square.
    /// </summary>
    public static void RegisterResources()
    {
        Host.RegisterResource("InputCenterImg", Img("InputCenterImg", null, Center, Vector2.zero, new Vector2(120, 120)).gameObject);
        Host.RegisterResource("InputOutsideImg", Img("InputOutsideImg", null, Center, Vector2.zero, new Vector2(300, 300)).gameObject);
    }

    public static void Build()
    {
        // The root must exist before anything is parented to it, and it is made inactive before
        // any template is built.
        prefabs = Obj("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        outLine = new Material("OutLine");
        // Cleared before any enemy or ShareAnim is made, so meshes from an earlier build are never
        // reused.
        enemyMeshes.Clear();
        enemyController = EnemyController();

        // The ground's mesh bounds and collider both span local y 0 to 1. With the object at y -1,
        // the top surface lies at y 0. The collider centre is set afterwards because Box was given
        // a zero centre.
        var ground = Model("Ground", null, Vector3.zero, new Vector3(4000, 1, 4000));
        ground.transform.position = new Vector3(0, -1, 0);
        Box(ground, Vector3.zero, new Vector3(4000, 1, 4000)).center = new Vector3(0, 0.5f, 0);
        // A building at z 40 on the Wall layer. Its collider, centred at y 10 with height 20,
        // spans 0 to 20, which matches the bounds Model gives its mesh.
        var building = Model("Building", null, new Vector3(0, 0, 40), new Vector3(20, 20, 20));
        building.layer = LayerMask.NameToLayer("Wall");
        Box(building, new Vector3(0, 10, 0), new Vector3(20, 20, 20));
        // Two LOD entries: from distance 0 the building's own mesh, from 300 a separate LOD1 mesh.
        var lods = building.AddComponent<SimpleLods>();
        lods.lods = new List<LODs>
        {
            new LODs { near = 0, mesh = building.GetComponent<MeshFilter>().sharedMesh },
            new LODs { near = 300, mesh = new Mesh("Building LOD1") },
        };

        var worldObj = Obj("World");
        var world = worldObj.AddComponent<World>();
        // Both water models share one position and size: 4000 by 800, centred at z -600 and 0.2
        // below y 0.
        world.WaterBasic = Model("WaterBasic", worldObj.transform, new Vector3(0, -0.2f, -600), new Vector3(4000, 0.1f, 800));
        world.WaterPro = Model("WaterPro", worldObj.transform, new Vector3(0, -0.2f, -600), new Vector3(4000, 0.1f, 800));
        // Five audio sources on the World object; only Music is started here.
        world.Music = worldObj.AddComponent<AudioSource>();
        world.celebrate = worldObj.AddComponent<AudioSource>();
        world.reload = worldObj.AddComponent<AudioSource>();
        world.button = worldObj.AddComponent<AudioSource>();
        world.cursor = worldObj.AddComponent<AudioSource>();
        world.Music.Play();
        Obj("Arms").AddComponent<Arms>();
        Obj("Vehicles").AddComponent<Vehicles>();
        Obj("Enemys").AddComponent<Enemys>();
        Obj("You").AddComponent<You>();

        // David is built early because his ArmManager and RagController are fetched again further
        // down to receive their templates.
        var david = BuildDavid();
        var cameraScript = BuildCamera(david);

        var managers = Obj("Managers");
        var proxy = managers.AddComponent<InputProxy>();
        var inputUI = managers.AddComponent<InputUIManager>();
        var thingManager = managers.AddComponent<ThingManager>();
        managers.AddComponent<EnemyManager>();
        var enemyDefine = managers.AddComponent<EnemyDefine>();
        managers.AddComponent<EnemySpawner>();
        var itemDefine = managers.AddComponent<ItemDefine>();
        managers.AddComponent<ItemManager>();
        var prefabManager = managers.AddComponent<PrefabManager>();
        // Each SettingGroup call appends a row builder here rather than building now, because the
        // settings panel is made later. A group's row index is fixed by the order of these calls.
        var groups = new List<Action<Transform>>();
        // The trailing arguments are the settings each group offers, in display order: four for
        // resolution, and two or three for each other group.
        SettingGroup(managers.AddComponent<ResolutionSetting>(), SettingGroupType.Resolution, groups, SettingType.Low, SettingType.Middle, SettingType.High, SettingType.Full);
        SettingGroup(managers.AddComponent<CityLodLevel>(), SettingGroupType.CityLodLevel, groups, SettingType.Low, SettingType.High);
        SettingGroup(managers.AddComponent<EnemyLodLevel>(), SettingGroupType.EnemyLodLevel, groups, SettingType.Low, SettingType.Middle, SettingType.High);
        SettingGroup(managers.AddComponent<SeaSetting>(), SettingGroupType.Sea, groups, SettingType.Low, SettingType.High);
        SettingGroup(managers.AddComponent<ShadowSetting>(), SettingGroupType.Shadow, groups, SettingType.Low, SettingType.Middle, SettingType.High);
        SettingGroup(managers.AddComponent<SkyBoxSetting>(), SettingGroupType.Sky, groups, SettingType.Low, SettingType.High);
        SettingGroup(managers.AddComponent<EnemyAmount>(), SettingGroupType.EnemyAmount, groups, SettingType.Low, SettingType.Middle, SettingType.High);
        SettingGroup(managers.AddComponent<ItemAmount>(), SettingGroupType.ItemAmount, groups, SettingType.Low, SettingType.Middle, SettingType.High);
        SettingGroup(managers.AddComponent<RagSetting>(), SettingGroupType.Rag, groups, SettingType.Low, SettingType.Middle, SettingType.High);
        var settingManager = managers.AddComponent<SettingManager>();
        var cheat = managers.AddComponent<Cheat>();
        var sceneMove = managers.AddComponent<SceneMove>();
        sceneMove.currentScene = Scenes.Main;
        var itemPanelManager = managers.AddComponent<ItemPanelManager>();
        // Grey, light blue and gold colours for the shop panels' states.
        itemPanelManager.HaveNotColor = new Color(0.6f, 0.6f, 0.6f);
        itemPanelManager.HaveColor = new Color(0.4f, 0.8f, 1f);
        itemPanelManager.MaxColor = new Color(1f, 0.8f, 0.2f);
        var reset = managers.AddComponent<Reset>();
        var deadPanel = managers.AddComponent<DeadPanelManager>();
        var maskPanel = managers.AddComponent<MaskPanel>();
        managers.AddComponent<admob>();
        // Needs enemyController, which was set at the top of Build.
        BuildShareAnims();

        // The canvas and its UI
        var canvasObj = new GameObject("Canvas", typeof(RectTransform));
        var canvas = canvasObj.AddComponent<Canvas>();
        Transform ui = canvasObj.transform;
        // Anchors from 0 to 1 with a zero size delta make InfoCanvas fill the canvas.
        var infoCanvas = Ui("InfoCanvas", ui, Center, Vector2.zero, Vector2.zero);
        infoCanvas.anchorMin = Vector2.zero;
        infoCanvas.anchorMax = Vector2.one;
        infoCanvas.gameObject.AddComponent<InfoCanvas>();

        // The 600-square sight image ignores touches and starts in its clear colour. Its children
        // anchored at (0, 0) and (1, 1) mark its bottom-left and top-right corners for
        // ThingManager.
        var site = Img("Site", ui, Center, Vector2.zero, new Vector2(600, 600), false);
        var siteManager = site.gameObject.AddComponent<SiteManager>();
        siteManager.ClearColor = new Color(1, 1, 1, 0.5f);
        siteManager.LockOnColor = new Color(1, 0, 0, 0.8f);
        site.color = siteManager.ClearColor;
        thingManager.SiteLeftBottom = Ui("LeftBottom", site.transform, Vector2.zero, Vector2.zero, Vector2.zero);
        thingManager.SiteRightTop = Ui("RightTop", site.transform, Vector2.one, Vector2.zero, Vector2.zero);

        var hp = Label("HpText", ui, TopLeft, new Vector2(200, -50), "");
        hp.gameObject.AddComponent<HPManager>().HpText = hp;
        var money = Label("Money", ui, TopRight, new Vector2(-200, -50), "Money 0");
        var coinHolder = money.gameObject.AddComponent<CoinHolder>();
        coinHolder.audioSource = money.gameObject.AddComponent<AudioSource>();
        coinHolder.CoinTarget = money.transform;
        var have = Label("HaveText", ui, TopLeft, new Vector2(200, -110), "");
        have.gameObject.AddComponent<HaveText>().t = have;

        // Stick makes a new image carrying a drag component. The aim and throw sticks go onto the
        // existing Aim and Throw hold images instead, so one image takes both the press and the
        // drag; their zero position and size arguments go unused.
        proxy.moveInput = Stick<MoveInput>("Move", ui, new Vector2(-560, -250), new Vector2(400, 400), canvas);
        proxy.rotateInput = Stick<RotateInput>("Rotate", ui, new Vector2(250, 100), new Vector2(700, 500), canvas);
        inputUI.Turn = Btn("Turn", ui, Center, new Vector2(-750, 150), proxy.Turn).transform;
        inputUI.GetOff = Btn("GetOff", ui, Center, new Vector2(-750, 330), proxy.GetOff).transform;
        inputUI.Aim = Hold("Aim", ui, new Vector2(560, -150), proxy.InputAim).transform;
        proxy.aimInput = Stick<UseInput>("Aim", ui, Vector2.zero, Vector2.zero, canvas, inputUI.Aim.gameObject);
        inputUI.Throw = Hold("Throw", ui, new Vector2(750, -150), proxy.InputThrow).transform;
        proxy.throwInput = Stick<UseInput>("Throw", ui, Vector2.zero, Vector2.zero, canvas, inputUI.Throw.gameObject);
        inputUI.Attack = Hold("Attack", ui, new Vector2(750, -330), proxy.InputAttack).transform;
        inputUI.Fire = Hold("Fire", ui, new Vector2(560, -330), proxy.InputFire).transform;
        inputUI.Left = Hold("Left", ui, new Vector2(-750, -380), proxy.InputHandlingLeft).transform;
        inputUI.Right = Hold("Right", ui, new Vector2(-570, -380), proxy.InputHandlingRight).transform;
        inputUI.Accel = Hold("Accel", ui, new Vector2(750, -380), proxy.InputAccel).transform;
        inputUI.Back = Hold("Back", ui, new Vector2(560, -380), proxy.InputBrake).transform;
        inputUI.Stop = Hold("Stop", ui, new Vector2(660, -230), proxy.InputStop).transform;
        // TankFire is a separate button that calls the same InputFire as Fire.
        inputUI.TankFire = Hold("TankFire", ui, new Vector2(750, -200), proxy.InputFire).transform;
        inputUI.Move = proxy.moveInput.transform;

        // Both scope images cover 1920 by 1080, ignore touches and start fully transparent.
        var sniperMask = Ui("SniperMask", ui, Center, Vector2.zero, Vector2.zero).gameObject.AddComponent<SniperMask>();
        sniperMask.A = Img("ScopeA", sniperMask.transform, Center, Vector2.zero, new Vector2(1920, 1080), false);
        sniperMask.D = Img("ScopeD", sniperMask.transform, Center, Vector2.zero, new Vector2(1920, 1080), false);
        sniperMask.A.color = sniperMask.D.color = new Color(0, 0, 0, 0);

        // The shop and the settings, over the mask that dims the game behind them
        maskPanel.Panel = FullScreen("MaskPanel", ui);
        maskPanel.HideColor = new Color(0, 0, 0, 0);
        maskPanel.ShowColor = new Color(0, 0, 0, 0.6f);
        maskPanel.Panel.color = maskPanel.HideColor;
        // Opening the shop shows both the item panel and the mask, and the close button hides
        // both.
        Btn("Shop", ui, TopRight, new Vector2(-100, -150), () => { itemPanelManager.Show(true); maskPanel.Show(true); });
        // The shop panel starts 1300 units below the canvas centre.
        itemPanelManager.Panel = Img("ItemPanel", ui, Center, new Vector2(0, -1300), new Vector2(1800, 1000), false);
        Transform shop = itemPanelManager.Panel.transform;
        Btn("ShopClose", shop, TopRight, new Vector2(-60, -40), () => { itemPanelManager.Show(false); maskPanel.Show(false); });
        // One panel per ItemType, placed by its numeric value.
        foreach (ItemType type in Enum.GetValues(typeof(ItemType))) ItemPanel(type, shop);

        // The settings
        Btn("Setting", ui, TopRight, new Vector2(-100, -250), () => { settingManager.Show(true); maskPanel.Show(true); });
        settingManager.SettingPanel = Img("SettingPanel", ui, Center, new Vector2(0, -1300), new Vector2(1400, 1000), false);
        Btn("SettingClose", settingManager.SettingPanel.transform, TopRight, new Vector2(-60, -40), () => { settingManager.Show(false); maskPanel.Show(false); });
        // Runs the row builders gathered earlier, in the order they were registered, now that the
        // settings panel exists.
        foreach (Action<Transform> group in groups) group(settingManager.SettingPanel.transform);

        // Reset, death, cheats and the fading panels
        Btn("Reset", ui, TopRight, new Vector2(-100, -350), reset.NoAdReset);
        // The death panel starts 1300 units above the centre.
        deadPanel.Panel = Img("DeadPanel", ui, Center, new Vector2(0, 1300), new Vector2(1000, 600), false);
        Label("DeadText", deadPanel.Panel.transform, Center, new Vector2(0, 100), "You died");
        Btn("Retry", deadPanel.Panel.transform, Center, new Vector2(0, -100), reset.TapReset);
        // Cheat buttons form a column at x 100, each one 80 below the last.
        Btn("MoneyMax", ui, TopLeft, new Vector2(100, -200), cheat.TapMoneyMax);
        Btn("Warp", ui, TopLeft, new Vector2(100, -280), cheat.Warp);
        Btn("ResetData", ui, TopLeft, new Vector2(100, -360), cheat.ResetData);
        Btn("AddArm", ui, TopLeft, new Vector2(100, -440), world.AddArm);
        cheat.AdToggle = Img("AdToggle", ui, TopLeft, new Vector2(100, -520), new Vector2(150, 60)).gameObject.AddComponent<Toggle>();
        // The listener ignores the new value and calls ChangeAdEnable on every change.
        cheat.AdToggle.onValueChanged.AddListener(on => cheat.ChangeAdEnable());
        // The reset panel fills the canvas; its hidden colour is transparent and its shown colour
        // opaque black.
        reset.Panel = FullScreen("ResetPanel", ui);
        reset.HideColor = new Color(0, 0, 0, 0);
        reset.ShowColor = new Color(0, 0, 0, 1);
        reset.Hint = Label("ResetHint", reset.Panel.transform, Center, Vector2.zero, "Resetting");
        // The scene mask starts as opaque black with its loading label on top.
        sceneMove.Mask = FullScreen("SceneMask", ui);
        sceneMove.Mask.color = Color.black;
        sceneMove.LoadText = Label("LoadText", sceneMove.Mask.transform, Center, Vector2.zero, "Loading");
        var showDamage = Ui("ShowDamage", ui, Center, Vector2.zero, Vector2.zero).gameObject.AddComponent<ShowDamage>();

        // The prefabs
        prefabManager.InfoText = Label("InfoText", prefabs, Center, Vector2.zero, "").gameObject;
        prefabManager.InfoText.AddComponent<Outline>();
        prefabManager.InfoText.SetActive(false);
        prefabManager.TakeImage = Img("TakeImage", prefabs, Center, Vector2.zero, new Vector2(80, 80)).gameObject;
        prefabManager.TakeImage.SetActive(false);
        prefabManager.Blood = Model("Blood", prefabs, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
        // The blood particle plays as soon as it becomes active, runs once and destroys its own
        // object when it stops.
        var blood = prefabManager.Blood.AddComponent<ParticleSystem>();
        blood.playOnAwake = true;
        blood.loop = false;
        blood.stopAction = ParticleSystemStopAction.Destroy;
        var damageText = Label("DamageText", prefabs, Center, Vector2.zero, "");
        var damage = damageText.gameObject.AddComponent<DamageText>();
        damage.ThisText = damageText;
        damage.ThisOutline = damageText.gameObject.AddComponent<Outline>();
        prefabManager.DamageText = damageText.gameObject;
        prefabManager.Coin = Label("Coin", prefabs, Center, Vector2.zero, "").gameObject;
        prefabManager.Coin.AddComponent<Coin>();
        prefabManager.SniperTrail = Model("SniperTrail", prefabs, Vector3.zero, new Vector3(0.05f, 0.05f, 2));
        // The template Tank.Fire instantiates.
        prefabManager.RocketAmmo = RocketAmmo();
        var label = Label("DamageLabel", prefabs, Center, Vector2.zero, "");
        var damageScript = label.gameObject.AddComponent<DamageTextScript>();
        damageScript.text = label;
        damageScript.outLine = label.gameObject.AddComponent<Outline>();
        showDamage.t = label.gameObject;

        // Hands David's ArmManager its trajectory marker and line, and his RagController its rag
        // doll template.
        var armManager = david.GetComponent<ArmManager>();
        armManager.Trajectory = Model("Trajectory", prefabs, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f)).transform;
        var line = Obj("TrajectoriesLine", prefabs);
        line.AddComponent<LineRenderer>().sharedMaterial = new Material("Trajectory");
        armManager.TrajectoriesLine = line;
        david.GetComponent<RagController>().RagPref = DavidRag();

        // The flag sets each template's Active field; five of the ten kinds get true.
        enemyDefine.Cheetah = Enemy<Cheetah>(EnemyType.Cheetah, true);
        enemyDefine.Giraffe = Enemy<Giraffe>(EnemyType.Giraffe, false);
        enemyDefine.Gorilla = Enemy<Gorilla>(EnemyType.Gorilla, true);
        enemyDefine.Hyena = Enemy<Hyena>(EnemyType.Hyena, false);
        enemyDefine.Robo = Enemy<Robo>(EnemyType.Robo, false);
        enemyDefine.Creature = Enemy<Creature>(EnemyType.Creature, true);
        enemyDefine.Monster = Enemy<Monster>(EnemyType.Monster, false);
        enemyDefine.Man = Enemy<Man>(EnemyType.Man, false);
        enemyDefine.Trex = Enemy<Trex>(EnemyType.Trex, true);
        enemyDefine.Shark = Enemy<Shark>(EnemyType.Shark, true);

        // The rifle template is stored twice: in ItemDefine and in World's asarutoraifuru field.
        itemDefine.AssaultRifle = world.asarutoraifuru = Weapon<AssaultRifle>("AssaultRifle", new Vector3(0.1f, 0.25f, 0.9f), true);
        itemDefine.FlameThrower = Weapon<FlameThrower>("FlameThrower", new Vector3(0.2f, 0.3f, 1f), true);
        itemDefine.GolfClub = Weapon<GolfClub>("GolfClub", new Vector3(0.1f, 0.1f, 1f), false);
        itemDefine.Handgun = Weapon<Handgun>("Handgun", new Vector3(0.05f, 0.15f, 0.25f), true);
        itemDefine.Katana = Weapon<Katana>("Katana", new Vector3(0.05f, 0.1f, 1f), false);
        itemDefine.Revolver = Weapon<Revolver>("Revolver", new Vector3(0.05f, 0.15f, 0.3f), true);
        itemDefine.RocketLauncher = Weapon<RocketLauncher>("RocketLauncher", new Vector3(0.2f, 0.2f, 1.2f), true);
        itemDefine.ShotGun = Weapon<ShotGun>("ShotGun", new Vector3(0.1f, 0.2f, 1f), true);
        itemDefine.Sniper = Weapon<Sniper>("Sniper", new Vector3(0.1f, 0.2f, 1.3f), true);
        itemDefine.Taser = Weapon<Taser>("Taser", new Vector3(0.05f, 0.15f, 0.25f), true);
        // The taser's light is a beam of length 1 placed 0.2 ahead of the taser. Its end point
        // sits 1 further along the light's z axis, and the light starts inactive.
        var taser = itemDefine.Taser.GetComponent<Taser>();
        taser.LightObj = Model("TaserLight", itemDefine.Taser.transform, new Vector3(0, 0, 0.2f), new Vector3(0.05f, 0.05f, 1)).transform;
        taser.LightEndPos = Obj("LightEndPos", taser.LightObj, new Vector3(0, 0, 1)).transform;
        taser.LightObj.gameObject.SetActive(false);
        // The last flag chooses CarController, or AeroplaneController for the plane. The number is
        // the rigid body's mass: 1 for the plane and 200 to 1000 for the ground vehicles.
        itemDefine.AirPlane = VehiclePrefab<AirPlane>("AirPlane", new Vector3(8, 2.5f, 8), 1, false);
        itemDefine.Scooter = VehiclePrefab<Scooter>("Scooter", new Vector3(0.8f, 1.2f, 1.8f), 200, true);
        itemDefine.Truck = VehiclePrefab<Truck>("Truck", new Vector3(2.4f, 3f, 6f), 800, true);
        itemDefine.Tank = VehiclePrefab<Tank>("Tank", new Vector3(3.5f, 2.5f, 7f), 1000, true);
        // Fills the field named Icon_ plus each ItemType's name, so ItemType.Tank fills Icon_Tank.
        // GetField returns null when no such public field exists, and calling SetValue on that
        // null throws NullReferenceException.
        foreach (ItemType type in Enum.GetValues(typeof(ItemType)))
            typeof(ItemDefine).GetField("Icon_" + type).SetValue(itemDefine, new Sprite(type + " icon"));

        // Moves the template root to the end of the scene's root order.
        prefabs.SetAsLastSibling();
    }

    // David, his skeleton, rag doll and animation data

    static GameObject BuildDavid()
    {
        var david = Obj("David");
        // Being on the Ignore Raycast layer keeps David out of raycasts that use the default layer
        // mask.
        david.layer = LayerMask.NameToLayer("Ignore Raycast");
        var controller = david.AddComponent<DavidController>();
        var rag = david.AddComponent<RagController>();
        var armManager = david.AddComponent<ArmManager>();
        var anim = david.AddComponent<Animator>();
        anim.runtimeAnimatorController = DavidAnimations();
        // Root motion lets the animations move David's object.
        anim.applyRootMotion = true;
        var cc = david.AddComponent<CharacterController>();
        // The capsule, centred at 0.9 with height 1.8, spans y 0 to 1.8, so David's origin is at
        // his feet.
        cc.center = new Vector3(0, 0.9f, 0);
        cc.radius = 0.3f;
        cc.height = 1.8f;
        // The controller and the rag share this one CharacterController, and below also one
        // SkinnedMeshRenderer.
        controller.characterController = rag.cc = cc;
        controller.Anim = anim;
        controller.audioSource = david.AddComponent<AudioSource>();
        var mesh = Obj("DavidMesh", david.transform);
        controller.skinnedMeshRenderer = rag.AnimSkinMeshRenderer = mesh.AddComponent<SkinnedMeshRenderer>();
        rag.AnimSkinMeshRenderer.sharedMesh = new Mesh("David");
        rag.AnimSkinMeshRenderer.sharedMaterial = new Material("David");
        // The animated skeleton gets no rigid bodies.
        rag.Root_M = Skeleton(david.transform, false);
        armManager.RightHandPos = Obj("RightHandPos", david.transform, new Vector3(0.3f, 1.2f, 0.4f)).transform;
        // Two more skeletons sit under FFpose and FBpose. Their roots are turned 90 and -90
        // degrees about x, and both are kept inactive.
        rag.FFpose = Obj("FFpose", david.transform).transform;
        rag.FFposeRoot_M = Skeleton(rag.FFpose, false);
        rag.FFposeRoot_M.localRotation = Quaternion.Euler(90, 0, 0);
        rag.FBpose = Obj("FBpose", david.transform).transform;
        rag.FBposeRoot_M = Skeleton(rag.FBpose, false);
        rag.FBposeRoot_M.localRotation = Quaternion.Euler(-90, 0, 0);
        rag.FFpose.gameObject.SetActive(false);
        rag.FBpose.gameObject.SetActive(false);
        return david;
    }

    /// <summary>Root_M with Front, Back and HeadEnd_M; with bodies, each part falls as a rigid body.</summary>
    static Transform Skeleton(Transform parent, bool bodies)
    {
        // Root sits 1 above its parent; Front and Back are 0.15 ahead of and behind it, and
        // HeadEnd_M is 0.7 above it.
        var root = Obj("Root_M", parent, new Vector3(0, 1, 0));
        var front = Obj("Front", root.transform, new Vector3(0, 0, 0.15f));
        var back = Obj("Back", root.transform, new Vector3(0, 0, -0.15f));
        var head = Obj("HeadEnd_M", root.transform, new Vector3(0, 0.7f, 0));
        if (bodies)
            foreach (var part in new[] { root, front, back, head })
            {
                // Each part gets mass 10 and a 0.3 cube collider at its own origin.
                Body(part, 10);
                Box(part, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
            }
        return root.transform;
    }

    /// <summary>
    /// The rag doll template: the same skeleton with rigid bodies, with David's mesh drawn on its
    /// root.
    /// </summary>
    static GameObject DavidRag()
    {
        var rag = Obj("DavidRag", prefabs);
        Transform root = Skeleton(rag.transform, true);
        root.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh("David");
        root.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material("David");
        return rag;
    }

    static RuntimeAnimatorController DavidAnimations()
    {
        // Names the sideways and forward parameters, sets a move speed of 5 and adds an Aim Layer.
        var c = new RuntimeAnimatorController { name = "David", sidewaysParameter = "LR", forwardParameter = "FB", moveSpeed = 5 };
        c.layers.Add("Aim Layer");
        // Throw fires ThrowEvent halfway through its 0.6 length. Hit and Kick pass no trigger but
        // a whileBool of their own name, and both fire AttackEvent at 0.3, with 0 for Hit and 1
        // for Kick.
        c.states.Add(State("Throw", "Throw", null, 0.6f, Event(0.3f, "ThrowEvent", 0)));
        c.states.Add(State("Take", "Take", null, 0.3f));
        c.states.Add(State("GetDamage", "GetDamage", null, 0.3f));
        c.states.Add(State("GetUpFB", "GetUpFB", null, 1f));
        c.states.Add(State("GetUpFF", "GetUpFF", null, 1f));
        c.states.Add(State("Hit", null, "Hit", 0.6f, Event(0.3f, "AttackEvent", 0)));
        c.states.Add(State("Kick", null, "Kick", 0.6f, Event(0.3f, "AttackEvent", 1)));
        return c;
    }

    static RuntimeAnimatorController EnemyController()
    {
        // One controller, shared by every enemy. Attack fires AttackEvent with 0 halfway through
        // its length of 1 and carries SMB_Attack; Hit lasts 0.5 and carries SMB_Hit.
        var c = new RuntimeAnimatorController { name = "Enemy" };
        var attack = State("Attack", "Attack", null, 1f, Event(0.5f, "AttackEvent", 0));
        attack.behaviours.Add(new SMB_Attack());
        var hit = State("Hit", "Hit", null, 0.5f);
        hit.behaviours.Add(new SMB_Hit());
        c.states.Add(attack);
        c.states.Add(hit);
        return c;
    }

    /// <summary>
    /// Copies the events into a new list.
    /// </summary>
    static AnimatorState State(string name, string trigger, string whileBool, float length, params AnimationEvent[] events) =>
        new AnimatorState { name = name, trigger = trigger, whileBool = whileBool, length = length, events = new List<AnimationEvent>(events) };

    static AnimationEvent Event(float time, string function, int value) =>
        new AnimationEvent { time = time, functionName = function, intParameter = value };

    // The camera rig

    static CameraScript BuildCamera(GameObject david)
    {
        var rig = Obj("CameraScript");
        var script = rig.AddComponent<CameraScript>();
        script.targetFOV = 60;
        script.CameraCenter = Obj("CameraCenter", rig.transform).transform;
        // The offset child holds a second camera, disabled, which LerpCamera receives as
        // SubCamera.
        var offset = Obj("CameraOffset", script.CameraCenter, new Vector3(0.6f, 0.3f, -3.5f));
        offset.AddComponent<CameraOffset>();
        var sub = offset.AddComponent<Camera>();
        sub.enabled = false;
        script.Subcamera = offset.transform;

        // The main camera starts at (0.6, 2, -3.5) and is tagged MainCamera, so Camera.main finds
        // it.
        var main = Obj("MainCamera", null, new Vector3(0.6f, 2f, -3.5f));
        main.tag = "MainCamera";
        var cam = main.AddComponent<Camera>();
        var lerp = main.AddComponent<LerpCamera>();
        lerp.thisCamera = cam;
        lerp.SubCamera = sub;
        // CameraTarget sits 1000 ahead of the main camera; Tank.HoldingFire aims at it when no
        // enemy is locked.
        lerp.cameraTarget = Obj("CameraTarget", main.transform, new Vector3(0, 0, 1000)).transform;
        return script;
    }

    // Enemies

    static List<Mesh> EnemyMeshes(EnemyType type)
    {
        // Each mesh's bounds rest on y 0: Giraffe's size (1, 4.5, 2) gives a bounds centre of (0,
        // 2.25, 0). The list is made once per kind, and the same list object is returned after
        // that.
        Vector3 size = enemySizes[type];
        if (!enemyMeshes.TryGetValue(type, out List<Mesh> meshes))
        {
            meshes = new List<Mesh>();
            for (int i = 0; i < 3; i++)
                meshes.Add(new Mesh(type + " LOD" + i) { bounds = new Bounds(new Vector3(0, size.y / 2, 0), size) });
            enemyMeshes[type] = meshes;
        }
        return meshes;
    }

    static GameObject Enemy<T>(EnemyType type, bool active) where T : Enemy
    {
        string n = type.ToString();
        Vector3 size = enemySizes[type];
        List<Mesh> meshes = EnemyMeshes(type);
        // One material per template, named after the kind, is used by the EnemyAnim, the animated
        // mesh, the common object and the rag mesh.
        var usually = new Material(n);
        var go = Obj(n, prefabs);
        var enemy = go.AddComponent<T>();
        enemy.thingType = ThingType.Null;
        enemy.enemyType = type;
        enemy.Active = active;
        var anim = go.AddComponent<EnemyAnim>();
        anim.et = type;
        // EnemyAnim gets its own copy of the list, though it holds the same Mesh objects as the
        // cache.
        anim.LodMeshes = new List<Mesh>(meshes);
        anim.Usually = usually;
        anim.OutLine = outLine;
        GroundEnemyBehaviour ground = null;
        SharkBehaviour shark = null;
        // A shark gets a rigid body of mass 4, without gravity and with drag, instead of a
        // NavMeshAgent. Every other kind gets GroundEnemyBehaviour and a NavMeshAgent.
        if (type == EnemyType.Shark)
        {
            shark = go.AddComponent<SharkBehaviour>();
            var rb = Body(go, 4, false);
            rb.drag = 2;
            rb.angularDrag = 2.5f;
        }
        else
        {
            ground = go.AddComponent<GroundEnemyBehaviour>();
            go.AddComponent<NavMeshAgent>();
        }
        go.AddComponent<AudioSource>();
        // The shark's pivot is its head, from which its body trails.
        Box(go, new Vector3(0, size.y / 2, type == EnemyType.Shark ? -size.z / 2 : 0), size);
        go.AddComponent<LangText>().key = n;

        var animObj = Obj(n + "Anim", go.transform);
        animObj.AddComponent<Animator>().runtimeAnimatorController = enemyController;
        var receiver = animObj.AddComponent<AnimationEventReceiver>();
        // Only one of the two behaviours is non-null, set by the branch above.
        receiver.enemyBehavioiur = ground;
        receiver.sharkBehaviour = shark;
        var skin = Obj(n + "Mesh", animObj.transform).AddComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = meshes[0];
        skin.sharedMaterial = usually;
        // The animated bones get no rigid bodies.
        Transform bones = EnemyBones(animObj.transform, size, false);
        var common = Obj(n + "Common", go.transform);
        common.AddComponent<MeshFilter>();
        common.AddComponent<MeshRenderer>().sharedMaterial = usually;
        // The common object gets a MeshFilter with no mesh assigned here, and it starts inactive.
        anim.CommonAnimObj = common;
        common.SetActive(false);
        // The info point sits half a unit above the top, so Man's height of 1.8 puts it at 2.3.
        // The sight point sits at half height.
        enemy.ShowInfoPos = Obj("InfoPos", go.transform, new Vector3(0, size.y + 0.5f, 0)).transform;
        enemy.InSitePosList.Add(Obj("Center", go.transform, new Vector3(0, size.y / 2, 0)).transform);

        // The rag body uses the same EnemyBones layout as the animated bones, so RagCopyFrom and
        // RagCopyTo match part for part. It starts inactive.
        var ragBody = Obj("RagBody", go.transform);
        var deadLock = ragBody.AddComponent<DeadLock>();
        var ragMesh = Obj(n + "Rag", ragBody.transform);
        deadLock.smr = ragMesh.AddComponent<SkinnedMeshRenderer>();
        deadLock.smr.sharedMesh = meshes[0];
        deadLock.smr.sharedMaterial = usually;
        deadLock.mf = ragMesh.AddComponent<MeshFilter>();
        Transform ragBones = EnemyBones(ragBody.transform, size, true);
        deadLock.bones = ragBones.gameObject;
        ragBody.SetActive(false);
        enemy.RagBody = ragBody;
        enemy.RagCopyFrom = bones;
        enemy.RagCopyTo = ragBones;
        return go;
    }

    static Transform EnemyBones(Transform parent, Vector3 size, bool bodies)
    {
        // Root sits at 60 percent of the height. Body sits a further 20 percent of the height
        // higher and 20 percent of the length forward: Trex (3, 5, 8) gives Root at y 3 and Body
        // at local (0, 1, 1.6). With bodies, each part gets mass 20 and a box 0.4 times the kind's
        // size.
        var root = Obj("Root", parent, new Vector3(0, size.y * 0.6f, 0));
        var body = Obj("Body", root.transform, new Vector3(0, size.y * 0.2f, size.z * 0.2f));
        if (bodies)
            foreach (var part in new[] { root, body })
            {
                Body(part, 20);
                Box(part, Vector3.zero, size * 0.4f);
            }
        return root.transform;
    }

    /// <summary>A ShareAnim for each enemy kind's Walk and Run, under ShareAnimHolder.</summary>
    static void BuildShareAnims()
    {
        var holder = Obj("ShareAnimHolder");
        holder.AddComponent<ShareAnimHolder>();
        foreach (EnemyType type in Enum.GetValues(typeof(EnemyType)))
            foreach (EnemyAnimType animType in new[] { EnemyAnimType.Walk, EnemyAnimType.Run })
            {
                var go = Obj(type + " " + animType, holder.transform);
                var share = go.AddComponent<ShareAnim>();
                share.enemyType = type;
                share.enemyAnimType = animType;
                // Walk gets an AnimParameter of 0.2 and Run an AnimParameter of 1. Each ShareAnim
                // holds the cached LOD list itself, not a copy, and draws LOD0.
                share.AnimParameter = animType == EnemyAnimType.Walk ? 0.2f : 1f;
                share.LodMeshes = EnemyMeshes(type);
                var animObj = Obj(type + "Anim", go.transform);
                animObj.AddComponent<Animator>().runtimeAnimatorController = enemyController;
                var skin = Obj(type + "Mesh", animObj.transform).AddComponent<SkinnedMeshRenderer>();
                skin.sharedMesh = share.LodMeshes[0];
            }
    }

    // Weapons and vehicles

    static GameObject Weapon<T>(string name, Vector3 size, bool fires) where T : Arm
    {
        var go = Model(name, prefabs, Vector3.zero, size);
        // Model centres the mesh bounds at half height; this recentres them on the origin to match
        // the collider centred there.
        go.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(Vector3.zero, size);
        var arm = go.AddComponent<T>();
        arm.thingType = ThingType.Arm;
        // Mass 1 with gravity.
        Body(go, 1);
        Box(go, Vector3.zero, size);
        go.AddComponent<LangText>().key = name;
        // The grip sits a quarter of the length behind the origin: the Sniper's length of 1.3
        // gives z -0.325.
        arm.RigntHandPoint = Obj("Grip", go.transform, new Vector3(0, 0, -size.z * 0.25f)).transform;
        arm.ShowInfoPos = Obj("InfoPos", go.transform, new Vector3(0, 0.5f, 0)).transform;
        arm.InSitePosList.Add(go.transform);
        // A firing weapon gets an inactive Muzzle particle at its front end and an AudioSource.
        // Reflection assigns them to public fields named particle and audioSource on T; if T lacks
        // such a field, GetField returns null and SetValue throws NullReferenceException.
        if (fires)
        {
            var muzzle = Obj("Muzzle", go.transform, new Vector3(0, 0, size.z / 2)).AddComponent<ParticleSystem>();
            muzzle.gameObject.SetActive(false);
            typeof(T).GetField("particle").SetValue(arm, muzzle);
            typeof(T).GetField("audioSource").SetValue(arm, go.AddComponent<AudioSource>());
        }
        return go;
    }

    static GameObject VehiclePrefab<T>(string name, Vector3 size, float mass, bool car) where T : Vehicle
    {
        var go = Model(name, prefabs, Vector3.zero, size);
        var vehicle = go.AddComponent<T>();
        vehicle.thingType = ThingType.Vehicle;
        // Tank.Initialize and Truck.Initialize fetch the CarController added here.
        if (car) go.AddComponent<CarController>();
        else go.AddComponent<AeroplaneController>();
        vehicle.rigid = Body(go, mass);
        Box(go, new Vector3(0, size.y / 2, 0), size);
        // A solid box covers the body, and a trigger box 0.4 wider, 0.2 taller and 0.8 longer is
        // shifted 0.2 forward. The Truck's (2.4, 3, 6) gives a trigger of (2.8, 3.2, 6.8).
        Box(go, new Vector3(0, size.y / 2, 0.2f), size + new Vector3(0.4f, 0.2f, 0.8f), true);
        go.AddComponent<LangText>().key = name;
        // LetGoPos lies 1 beyond the right side, at height 1.
        vehicle.LetGoPos = Obj("LetGoPos", go.transform, new Vector3(size.x / 2 + 1, 1, 0)).transform;
        // RidingDavid is a hidden David figure placed at half the vehicle's height.
        vehicle.RidingDavid = Model("RidingDavid", go.transform, new Vector3(0, size.y * 0.5f, 0), new Vector3(0.6f, 1.2f, 0.6f));
        vehicle.RidingDavid.GetComponent<MeshFilter>().sharedMesh = new Mesh("David");
        vehicle.RidingDavid.GetComponent<MeshRenderer>().sharedMaterial = new Material("David");
        vehicle.RidingDavid.SetActive(false);
        // CameraPos sits on top, 1 in front of the rear end: the Tank's length of 7 gives z -2.5.
        vehicle.CameraPos = Obj("CameraPos", go.transform, new Vector3(0, size.y, 1 - size.z / 2)).transform;
        vehicle.ShowInfoPos = Obj("InfoPos", go.transform, new Vector3(0, size.y + 0.5f, 0)).transform;
        vehicle.InSitePosList.Add(vehicle.ShowInfoPos);
        return go;
    }

    static GameObject RocketAmmo()
    {
        var go = Model("RocketAmmo", prefabs, Vector3.zero, new Vector3(0.2f, 0.2f, 0.6f));
        go.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(Vector3.zero, new Vector3(0.2f, 0.2f, 0.6f));
        var ammo = go.AddComponent<TankAmmo>();
        // The rocket has mass 1 and no gravity; its bounds are recentred on the origin like a
        // weapon's.
        ammo.rigid = Body(go, 1, false);
        Box(go, Vector3.zero, new Vector3(0.2f, 0.2f, 0.6f));
        // A 15-unit Explosion model whose particle system plays on awake; it starts inactive.
        ammo.ex = Model("Explosion", go.transform, Vector3.zero, new Vector3(15, 15, 15));
        ammo.ex.AddComponent<ParticleSystem>().playOnAwake = true;
        ammo.ex.SetActive(false);
        return go;
    }

    // The UI

    static void ItemPanel(ItemType type, Transform shop)
    {
        // Seven columns at x = -780 + 260 × (index mod 7), with the first seven items at y 200 and
        // every later one at y -250. Tank, index 13, lands in column 6 at (780, -250).
        int i = (int)type;
        var image = Img("Item." + type, shop, Center, new Vector2(-780 + 260 * (i % 7), i < 7 ? 200 : -250), new Vector2(240, 420));
        var panel = image.gameObject.AddComponent<ItemPanel>();
        image.gameObject.AddComponent<Button>().onClick.AddListener(panel.TapPanel);
        panel.itemType = type;
        panel.PanelImage = image;
        Transform t = image.transform;
        panel.ItemImage = Img("Icon." + type, t, Center, new Vector2(0, 130), new Vector2(160, 120));
        panel.LevelText = Label("Level." + type, t, Center, new Vector2(0, 180), "");
        panel.TitleText = Label("Title." + type, t, Center, new Vector2(0, 50), "");
        panel.InfoText = Label("Info." + type, t, Center, new Vector2(0, -40), "");
        panel.PriceText = Label("Price." + type, t, Center, new Vector2(0, -120), "");
        var buy = Btn("Buy." + type, t, Center, new Vector2(0, -175), panel.TapButton);
        panel.Button = buy;
        panel.ButtonText = Label("BuyText." + type, buy.transform, Center, Vector2.zero, "");
    }

    /// <summary>A toggle "GROUP.SETTING" for each setting; turning one on turns the others off and applies it; as in a toggle group, a tap can't turn off the one that is on.</summary>
    static void SettingGroup<T>(SettingGroup<T> group, SettingGroupType type, List<Action<Transform>> rows, params SettingType[] settings) where T : MonoBehaviour
    {
        group.settingGroupType = type;
        // The row is fixed now, from the number of groups registered before this one; the Rag
        // group, ninth, gets row 8 and y -300.
        int row = rows.Count;
        rows.Add(panel =>
        {
            Label(type.ToString(), panel, Center, new Vector2(-500, 380 - 85 * row), type.ToString());
            var toggles = new List<Toggle>();
            for (int i = 0; i < settings.Length; i++)
            {
                string value = settings[i].ToString();
                // The label sits at x -500, and toggles start at x -250, spaced 200 apart.
                var toggle = Img(type + "." + value, panel, Center, new Vector2(-250 + 200 * i, 380 - 85 * row), new Vector2(180, 70)).gameObject.AddComponent<Toggle>();
                // SettingToggles are filled only when the row builder runs, not when SettingGroup
                // is called.
                group.SettingToggles.Add(new SettingToggle { settingType = settings[i], toggle = toggle });
                toggle.onValueChanged.AddListener(on =>
                {
                    // If turning this toggle off leaves none on, it is turned back on without
                    // notifying, so a row never ends up empty.
                    if (!on)
                    {
                        if (!toggles.Exists(t => t.isOn)) toggle.SetIsOnWithoutNotify(true);
                        return;
                    }
                    // Turning the others off re-enters their listeners with false. Each finds this
                    // toggle on and returns, so only this toggle stays on and ValueChanged runs
                    // once.
                    foreach (Toggle other in toggles)
                        if (other != toggle) other.isOn = false;
                    group.ValueChanged(value);
                });
                toggles.Add(toggle);
            }
        });
    }

    static T Stick<T>(string name, Transform parent, Vector2 position, Vector2 size, Canvas canvas, GameObject on = null) where T : BaseInputDrag
    {
        // When on is given, the component goes onto that object, and name, position and size go
        // unused.
        GameObject go = on ?? Img(name, parent, Center, position, size).gameObject;
        var stick = go.AddComponent<T>();
        stick.InputCanvas = canvas;
        return stick;
    }

    static Button Btn(string name, Transform parent, Vector2 anchor, Vector2 position, UnityAction onClick)
    {
        // Every button is a touchable 150 by 70 image.
        var button = Img(name, parent, anchor, position, new Vector2(150, 70)).gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A button held down: true on PointerDown, false on PointerUp.</summary>
    static Image Hold(string name, Transform parent, Vector2 position, UnityAction<bool> hold)
    {
        var image = Img(name, parent, Center, position, new Vector2(160, 120));
        var trigger = image.gameObject.AddComponent<EventTrigger>();
        // Each entry's listener captures its own value, so PointerDown passes true and PointerUp
        // passes false.
        foreach (var (id, value) in new[] { (EventTriggerType.PointerDown, true), (EventTriggerType.PointerUp, false) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(data => hold(value));
            trigger.triggers.Add(entry);
        }
        return image;
    }

    static Image FullScreen(string name, Transform parent)
    {
        // Anchors from 0 to 1 with a zero size delta stretch the image over its parent; it ignores
        // touches.
        var image = Img(name, parent, Center, Vector2.zero, Vector2.zero, false);
        image.rectTransform.anchorMin = Vector2.zero;
        image.rectTransform.anchorMax = Vector2.one;
        return image;
    }

    static Text Label(string name, Transform parent, Vector2 anchor, Vector2 position, string text)
    {
        // Labels are 300 by 50 and never take touches, so they don't block the buttons beneath
        // them.
        var label = Ui(name, parent, anchor, position, new Vector2(300, 50)).gameObject.AddComponent<Text>();
        label.text = text;
        label.raycastTarget = false;
        return label;
    }

    static Image Img(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size, bool touch = true)
    {
        var image = Ui(name, parent, anchor, position, size).gameObject.AddComponent<Image>();
        // Images take touches unless touch is false; each one gets a sprite named after it.
        image.raycastTarget = touch;
        image.sprite = new Sprite(name);
        return image;
    }

    static RectTransform Ui(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        // Parenting with worldPositionStays false keeps the local layout values. With both anchors
        // on one point, sizeDelta is the rect's actual size and anchoredPosition its offset from
        // that point.
        rect.SetParent(parent, false);
        rect.anchorMin = rect.anchorMax = anchor;
        rect.sizeDelta = size;
        rect.anchoredPosition = position;
        return rect;
    }

    // World objects

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        // The position is local; with no parent, the object stays at the scene root, where local
        // equals world.
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>An object with a placeholder mesh and material of its name.</summary>
    static GameObject Model(string name, Transform parent, Vector3 position, Vector3 size)
    {
        var go = Obj(name, parent, position);
        // Bounds centred at half height put the object's origin on the bottom face of its mesh.
        // Each call makes its own mesh and material.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh(name) { bounds = new Bounds(new Vector3(0, size.y / 2, 0), size) };
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(name);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        // The collider is solid unless trigger is true.
        box.isTrigger = trigger;
        return box;
    }

    static Rigidbody Body(GameObject go, float mass, bool gravity = true)
    {
        var body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        // Gravity is on unless the caller turns it off.
        body.useGravity = gravity;
        return body;
    }
}
