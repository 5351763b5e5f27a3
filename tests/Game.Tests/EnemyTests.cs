using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class EnemyTests : GameTest
{
    static Transform David => DavidController.Ins.transform;

    /// <summary>An enemy made as EnemySpawner makes one, standing at (x, 0, z).</summary>
    static Enemy Put(EnemyType type, float x, float z, int level = 1)
    {
        Enemy e = EnemyDefine.Ins.CreateEnemy(type, level);
        e.transform.position = new Vector3(x, 0, z);
        e.transform.SetParent(Enemys.Ins.transform);
        return e;
    }

    /// <summary>Drops the item by David as ItemPanel.TapPanel does, then takes it by its icon.</summary>
    GameObject Drop(ItemType type, bool take = true)
    {
        // The item lies one unit ahead of David along his facing and half a unit up. Scooters go
        // under Vehicles and everything else under Arms. With take false the item is only left
        // lying, as the death test needs so that it can see Retry clear it.
        GameObject item = Object.Instantiate(ItemDefine.Ins.GetPrefab(type));
        item.transform.position = David.position + David.forward + Vector3.up * 0.5f;
        item.transform.SetParent(type == ItemType.Scooter ? Vehicles.Ins.transform : Arms.Ins.transform);
        if (take) Play("wait 0.5", "down TakeImage(Clone)", "wait 0.5");
        return item;
    }

    /// <summary>
    /// Damage labels are told apart only by outline colour: the tests use BlueDamage for hits on
    /// enemies and RedDamage for hits on David.
    /// </summary>
    static DamageText[] Damages(Color outline) =>
        Find<InfoCanvas>().GetComponentsInChildren<DamageText>().Where(d => d.ThisOutline.effectColor == outline).ToArray();

    /// <summary>
    /// Keeps the lines of a Screen() dump that start with "object ", one line for each listed game
    /// object.
    /// </summary>
    static string[] Objects(string screen) => screen.Split('\n').Where(l => l.StartsWith("object ")).ToArray();

    /// <summary>
    /// An enemy with no Animator gives false, not an error, because ?. yields null and null never
    /// equals a state name.
    /// </summary>
    static bool Playing(Enemy enemy, string state) => enemy.GetComponentInChildren<Animator>()?.CurrentState == state;

    /// <summary>Plays frame by frame; each enemy that appears, its distance from David and its height.</summary>
    List<(Enemy enemy, float distance, float y)> Spawns(float seconds)
    {
        var seen = new List<(Enemy, float, float)>();
        // known starts with every enemy already present, so the known.Add filter lets each enemy
        // through once, in the first frame it appears.
        var known = new HashSet<Enemy>(EnemyManager.Ins.Enemys.Values);
        for (int i = 0; i < seconds * 50; i++)
        {
            Play("wait 0.02");
            // The enemy count must stay within MaxEnemyAmount in every single frame, not just at
            // the end.
            Assert.True(EnemyManager.Ins.Enemys.Count <= EnemyAmount.Ins.MaxEnemyAmount);
            foreach (Enemy e in EnemyManager.Ins.Enemys.Values.Where(known.Add))
            {
                // The distance uses x and z only, so a flying enemy's height doesn't count; its
                // height is kept separately.
                Vector3 d = e.transform.position - David.position;
                seen.Add((e, new Vector2(d.x, d.z).magnitude, e.transform.position.y));
            }
        }
        return seen;
    }

    [Fact]
    public void EnemiesSpawnEverySecondAroundDavidOfTheKindsAndLevelsHisDistanceAllows()
    {
        // Near the origin about one enemy comes each second, so 5.1 seconds give five. All are 45
        // to 65 units away on the ground, all at level 1, and all are giraffes or hyenas, the only
        // kinds that distance allows.
        var near = Spawns(5.1f);
        Assert.Equal(5, near.Count);
        Assert.All(near, s => Assert.True(s.distance >= 45 && s.distance <= 65 && s.enemy.nameLevel == "1"));
        Assert.Equal(new[] { EnemyType.Giraffe, EnemyType.Hyena }, near.Select(s => s.enemy.enemyType).Distinct().OrderBy(t => t));
        Assert.Equal(5, Objects(Screen()).Count(l => l.Contains(" Giraffe LOD") || l.Contains(" Hyena LOD")));

        // Warp moves David far out, and the near enemies must then be destroyed. Each far enemy's
        // level is 9 minus its kind's rank, which is the level rule in the test below (rank − kind
        // rank + 1) for a distance rank of 8.
        Play("click Warp");
        var far = Spawns(15);
        Assert.All(near, s => Assert.True(s.enemy == null));
        Assert.All(far, s => Assert.True(s.distance >= 45 && s.distance <= 65 && s.enemy.nameLevel == (9 - (int)EnemyDefine.Ins.EnemyDics[s.enemy.enemyType].Rank).ToString()));
        Assert.True(far.Select(s => s.enemy.enemyType).Distinct().Count() > 4);
        // Fourteen enemies are alive after the far spawns; choosing the Low enemy amount in the
        // settings brings the count down to ten within ten seconds.
        Assert.Equal(14, EnemyManager.Ins.Enemys.Count);
        Play("click Setting", "wait 1", "click EnemyAmount.Low", "wait 10");
        Assert.Equal(10, EnemyManager.Ins.Enemys.Count);

        // A shark may be slow to appear by chance, so up to 60 times every enemy is removed and
        // another second is played, which leaves room under the cap for new spawns.
        for (int i = 0; i < 60 && !far.Any(s => s.enemy.enemyType == EnemyType.Shark); i++)
        {
            foreach (Enemy e in EnemyManager.Ins.Enemys.Values.ToList()) e.RemoveEnemy();
            far.AddRange(Spawns(1));
        }
        var shark = far.First(s => s.enemy.enemyType == EnemyType.Shark);
        // A spawned shark starts 5 to 25 units up. A shark placed 40 units off in x at a height of
        // 15 must then get within 10 units of David in ten seconds.
        Assert.InRange(shark.y, 5, 25);
        Enemy flying = Put(EnemyType.Shark, David.position.x + 40, 15);
        flying.transform.SetPositionY(15);
        Play("wait 10");
        Assert.InRange(Vector3.Distance(flying.transform.position, David.position), 0, 10);
    }

    [Fact]
    public void ASharkComingStraightAlongItsLengthReachesDavidAndBites()
    {
        // The shark starts 30 units back on z at a height of 3. The lowest Hp over 15 seconds must
        // show at least one bite of its Power, with half a point of slack for healing between
        // frames.
        Enemy shark = Put(EnemyType.Shark, 0, -30);
        shark.transform.SetPositionY(3);
        float least = DavidController.Ins.Hp;
        for (int i = 0; i < 150; i++)
        {
            Play("wait 0.1");
            least = Mathf.Min(least, DavidController.Ins.Hp);
        }
        Assert.InRange(least, 0, 100 - shark.Power + 0.5f);
    }

    [Fact]
    public void AnIdleEnemyWalksUntilHurtThenChasersHitDavidAtMostOnceASecond()
    {
        Enemy giraffe = Put(EnemyType.Giraffe, 0.6f, 8);
        // Left alone for two seconds, the giraffe random-walks away from the point where it was
        // put.
        Play("wait 2");
        Assert.Equal(BehaviourType.RandomWalk, giraffe.GetComponent<GroundEnemyBehaviour>().currentBehaviour);
        Assert.NotEqual(new Vector3(0.6f, 0, 8), giraffe.transform.position);

        // Half a second of Attack at the giraffe hurts it, and once hurt it switches to
        // ChaseAndFight.
        Play("down Attack", "wait 0.5", "up Attack");
        Assert.True(giraffe.Durability < giraffe.MaxDurability);
        Assert.Equal(BehaviourType.ChaseAndFight, giraffe.GetComponent<GroundEnemyBehaviour>().currentBehaviour);
        Enemy cheetah = Put(EnemyType.Cheetah, -1, 12);
        var hits = new List<(float time, float damage)>();
        bool attacked = false;
        float hp = DavidController.Ins.Hp;
        // 300 frames of 0.02 s make six seconds. A frame where Hp falls records a hit, with 0.01
        // added back for that frame's healing. Every other frame must show Hp up by exactly 0.01,
        // capped at 100, which is 0.5 a second.
        for (int i = 0; i < 300; i++)
        {
            Play("wait 0.02");
            float now = DavidController.Ins.Hp;
            if (now < hp) hits.Add((Time.time, hp - now + 0.01f));
            else Assert.Equal(Mathf.Min(hp + 0.01f, 100), now, 3);
            hp = now;
            attacked |= Playing(giraffe, "Attack") || Playing(cheetah, "Attack");
        }
        Assert.True(attacked);
        Assert.True(hits.Count >= 3);
        // Each hit must round to 15 or 20, one bite of either enemy, and hits must come at least a
        // second apart.
        Assert.All(hits, h => Assert.Contains(System.MathF.Round(h.damage), new[] { 15f, 20f }));
        for (int i = 1; i < hits.Count; i++) Assert.True(hits[i].time - hits[i - 1].time >= 1);
        Assert.Contains(Damages(DamageText.RedDamage), d => d.ThisText.text == "15" || d.ThisText.text == "20");
        string screen = Screen();
        Assert.NotEmpty(Lines(screen, "object", "Blood(Clone)"));
        // The HpText line must end with the current Hp at one decimal place, for example "Health
        // 63.4".
        Assert.EndsWith("Health " + DavidController.Ins.Hp.ToString("f1"), Lines(screen, "text", "HpText")[0].TrimEnd());
    }

    [Fact]
    public void EnemiesInTheSightWithinItsDistanceAndInLineOfSightAreLockedOnUpToItsCount()
    {
        // Three giraffes stand ahead. The hyena at z 15 is behind the giraffe at z 12 on nearly
        // the same line, and a giraffe stands further out at z 24.
        Enemy[] inSight = { Put(EnemyType.Giraffe, -1, 8), Put(EnemyType.Giraffe, 2, 9), Put(EnemyType.Giraffe, 0.6f, 12) };
        Enemy hidden = Put(EnemyType.Hyena, 1.2f, 15);
        Enemy tooFar = Put(EnemyType.Giraffe, 0.6f, 24);
        Play("wait 0.5");
        string screen = Screen();

        // Only the two nearest in-sight giraffes are locked, nearest first. The giraffe at z 12,
        // the hyena (in sight but with no line of sight) and the z 24 giraffe get no outline.
        Assert.Equal(new[] { inSight[0], inSight[1] }, SiteManager.Ins.GetLockedEnemys().Values.OrderBy(e => e.DistanceWIthDavid));
        Assert.Equal(2, Objects(screen).Count(l => l.Contains(" OutLine Giraffe LOD")));
        Assert.All(new[] { inSight[2], hidden, tooFar }, e => Assert.False(e.enemyAnim.OutLined));
        Assert.True(hidden.InSite && !hidden.ReachRay);
        // Four InfoText lines end in "Giraffe Lv1", so every giraffe shows its label, locked or
        // not.
        Assert.Equal(4, Lines(screen, "text", "InfoText(Clone)").Count(l => l.EndsWith("Giraffe Lv1")));
        Assert.Equal(SiteManager.Ins.LockOnColor, SiteManager.Ins.myImage.color);

        // After turning away for 1.5 seconds, every lock, outline and info label is gone, and the
        // sight image is back to ClearColor.
        Play("click Turn", "wait 1.5");
        Assert.Empty(SiteManager.Ins.GetLockedEnemys());
        Assert.All(inSight, e => Assert.False(e.enemyAnim.OutLined));
        Assert.Empty(Lines(Screen(), "text", "InfoText(Clone)"));
        Assert.Equal(SiteManager.Ins.ClearColor, SiteManager.Ins.myImage.color);
    }

    [Fact]
    public void HoldingFireWithEachFirearmHurtsTheLockedEnemyByItsPowerAtItsInterval()
    {
        foreach (ItemType type in new[] { ItemType.AssaultRifle, ItemType.FlameThrower, ItemType.Handgun, ItemType.Revolver, ItemType.RocketLauncher, ItemType.ShotGun, ItemType.Sniper, ItemType.Taser })
        {
            // Each round first checks that the round before logged no error, then restarts the
            // game before dropping the next firearm.
            Assert.Equal(0, Host.Errors);
            Restart();
            Drop(type);
            Item item = ItemDefine.Ins.GetItemConsiderLevel(type, 0);
            // A level-15 giraffe stands at the item's range less one, and no further than 12.
            Enemy enemy = Put(EnemyType.Giraffe, 0.6f, Mathf.Min(item.Range - 1, 12), 15);
            Play("wait 0.3", "down Fire");
            bool hit = false;
            for (int i = 0; i < 75; i++)
            {
                Play("wait 0.02");
                hit |= Playing(enemy, "Hit");
            }
            Play("up Fire", "wait 0.3");
            // Shots are counted from the durability lost, which must come to a whole multiple of
            // Power, to two decimals.
            int shots = Mathf.RoundToInt((enemy.MaxDurability - enemy.Durability) / item.Power);
            Assert.True(hit, type + " shows no Hit");
            Assert.Equal(enemy.MaxDurability - shots * item.Power, enemy.Durability, 2);
            // 75 frames of fire last 1.5 seconds, with a shot every Interval/2 seconds and up to
            // one 0.02 s frame of lag per shot. For example, an Interval of 0.2 gives
            // (int)(1.5/0.12) = 12 up to (int)(1.5/0.1) + 1 = 16 shots.
            Assert.InRange(shots, (int)(1.5f / (item.Interval / 2 + 0.02f)), (int)(1.5f / (item.Interval / 2)) + 1);
            Assert.All(Damages(DamageText.BlueDamage), d => Assert.Equal(item.Power.ToString("f0"), d.ThisText.text));
            Assert.NotEmpty(Lines(Screen(), "object", "Blood(Clone)"));
        }

        Restart();
        Drop(ItemType.Sniper);
        // With the sniper aimed, the giraffe at x 0.6 loses 100. The one 2.4 units to its side, at
        // the same distance, takes nothing.
        Play("down Aim", "wait 1");
        Enemy centre = Put(EnemyType.Giraffe, 0.6f, 25, 30), aside = Put(EnemyType.Giraffe, 3, 25, 30);
        Play("down Fire", "wait 0.1", "up Fire");
        Assert.Equal(centre.MaxDurability - 100, centre.Durability, 2);
        Assert.Equal(aside.MaxDurability, aside.Durability);
    }

    [Fact]
    public void ARocketFliesToTheLockedEnemyAndItsBlastHurtsTheThreeNearest()
    {
        Drop(ItemType.RocketLauncher);
        Enemy target = Put(EnemyType.Giraffe, 0.6f, 12, 30);
        // Measured from the target at (0.6, 12), two hyenas are 4 units away and the third is 5.
        // The blast hits the target and the two at 4, and the fourth nearest is left whole.
        Enemy[] around = { Put(EnemyType.Hyena, 4.6f, 12, 30), Put(EnemyType.Hyena, -3.4f, 12, 30), Put(EnemyType.Hyena, 0.6f, 17, 30) };
        // 0.2 s after firing, the rocket is still flying and the target unhurt; 0.3 s later the
        // rocket is gone and one Explosion exists.
        Play("wait 0.3", "down Fire", "wait 0.2", "up Fire");
        Assert.Single(SiteManager.Ins.GetLockedEnemys());
        Assert.Single(Lines(Screen(), "object", "RocketAmmo(Clone)"));
        Assert.Equal(target.MaxDurability, target.Durability);

        Play("wait 0.3");
        Assert.Empty(Lines(Screen(), "object", "RocketAmmo(Clone)"));
        Assert.Single(Lines(Screen(), "object", "Explosion"));
        Assert.All(new[] { target, around[0], around[1] }, e => Assert.Equal(e.MaxDurability - 100, e.Durability, 2));
        Assert.Equal(around[2].MaxDurability, around[2].Durability);
    }

    [Fact]
    public void ARocketExplodesOnASharkItReachesAndHurtsItByItsPower()
    {
        Drop(ItemType.RocketLauncher);
        Enemy shark = Put(EnemyType.Shark, 0.6f, 20, 30);
        // The shark is 20 ahead and 1.5 up, turned 180 degrees to face David. Half a second after
        // firing, the explosion must be within 3 units of it, and the shark must have lost 100.
        shark.transform.SetPositionY(1.5f);
        shark.transform.rotation = Quaternion.Euler(0, 180, 0);
        Play("wait 0.3", "down Fire", "wait 0.2", "up Fire");
        Assert.Contains(shark, SiteManager.Ins.GetLockedEnemys().Values);

        Play("wait 0.5");
        Assert.Empty(Lines(Screen(), "object", "RocketAmmo(Clone)"));
        Assert.InRange(Vector3.Distance(Find<World>().transform.Find("Explosion").position, shark.transform.position), 0, 3);
        Assert.Equal(shark.MaxDurability - 100, shark.Durability, 2);
    }

    [Fact]
    public void HoldingAttackHitsTheLockedEnemyWithTheKatanaTheGolfClubOrAKick()
    {
        Enemy enemy = Put(EnemyType.Robo, 0.6f, 4);
        // The same Robo takes all three rounds: 10 barehanded, then 60 with the dropped katana,
        // then 40 with the golf club.
        foreach ((ItemType? type, float power) in new (ItemType?, float)[] { (null, 10), (ItemType.Katana, 60), (ItemType.GolfClub, 40) })
        {
            if (type != null) Drop(type.Value);
            float before = enemy.Durability;
            Play("down Attack", "wait 1", "up Attack", "wait 0.5");
            Assert.True(before > enemy.Durability);
            // A remainder of zero, to two decimals, means every blow in that second did exactly
            // the weapon's power.
            Assert.Equal(0, (before - enemy.Durability) % power, 2);
            Assert.Contains(Damages(DamageText.BlueDamage), d => d.ThisText.text == power.ToString());
        }
    }

    [Fact]
    public void AKilledEnemyFallsAsARagDollAndItsCoinFliesToMoney()
    {
        Drop(ItemType.AssaultRifle);
        Enemy hyena = Put(EnemyType.Hyena, 0.6f, 14);
        // Two seconds of rifle fire kill the hyena. Its destroyed object compares equal to null, a
        // HyenaRag and a "+100" coin appear, and Money still reads 0.
        Play("down Fire", "wait 2", "up Fire");
        Assert.True(hyena == null);
        Assert.DoesNotContain(hyena, EnemyManager.Ins.Enemys.Values);
        DeadLock rag = World.Ins.GetComponentInChildren<DeadLock>();
        string screen = Screen();
        Assert.Single(Lines(screen, "object", "HyenaRag"));
        Assert.EndsWith("+100", Lines(screen, "text", "Coin(Clone)").Single());
        Assert.EndsWith("Money 0", Lines(screen, "text", "Money")[0]);

        // 1.5 seconds later the rag is Locked with a baked mesh and a Rigidbody, and the coin has
        // gone. One second after that Money reads 100, and two more seconds destroy both the rag
        // and the baked mesh.
        Play("wait 1.5");
        Assert.True(rag.Locked);
        Mesh baked = rag.mf.sharedMesh;
        Assert.NotNull(rag.GetComponent<Rigidbody>());
        Assert.Contains("Hyena LOD", Lines(Screen(), "object", "HyenaRag").Single());
        Assert.Empty(Lines(Screen(), "text", "Coin(Clone)"));
        Play("wait 1");
        Assert.EndsWith("Money 100", Lines(Screen(), "text", "Money")[0]);
        Play("wait 2");
        Assert.True(rag == null && baked == null);
    }

    [Fact]
    public void TheEnemyDetailSettingSwitchesEveryEnemyMeshAndTheSharedWalkAndRunMeshes()
    {
        Put(EnemyType.Cheetah, 0.6f, 40);
        Put(EnemyType.Giraffe, 20, 30);
        Play("wait 2");
        // At first no enemy line shows LOD0 or LOD1.
        Assert.All(Objects(Screen()), l => Assert.False(l.Contains(" LOD0") || l.Contains(" LOD1")));
        // High, Middle and Low map to LOD0, LOD1 and LOD2. Each must hold on every enemy line and
        // on every skinned mesh under ShareAnimHolder, inactive ones included, since
        // GetComponentsInChildren is passed true.
        foreach ((string setting, int lod) in new[] { ("High", 0), ("Middle", 1), ("Low", 2) })
        {
            Play("click Setting", "wait 1", "click EnemyLodLevel." + setting, "click SettingClose", "wait 1");
            string[] enemies = Objects(Screen()).Where(l => l.Contains(" LOD")).ToArray();
            Assert.All(enemies, l => Assert.EndsWith(" LOD" + lod, l.TrimEnd()));
            Assert.Contains(enemies, l => l.StartsWith("object CheetahCommon ") && l.EndsWith(" Cheetah LOD" + lod));
            Assert.All(Find<ShareAnimHolder>().GetComponentsInChildren<SkinnedMeshRenderer>(true), r => Assert.EndsWith("LOD" + lod, r.sharedMesh.name));
        }
    }

    [Fact]
    public void DavidDiesAsARagDollAndRetryStartsHimOverAtTheOrigin()
    {
        // Both items are left lying, not taken, so that Retry can be seen destroying them.
        GameObject katana = Drop(ItemType.Katana, false), scooter = Drop(ItemType.Scooter, false);
        Put(EnemyType.Trex, 0, 8);
        Put(EnemyType.Trex, 1, 8);
        // Two T-rexes 8 units away kill David within six seconds. The scene then has the Root_M
        // rag bone instead of DavidMesh, Health shows 0.0, and celebrate plays instead of Music.
        Play("wait 6");
        string screen = Screen();
        Assert.True(DavidController.Ins.Dead && RagController.Ins.IsRag);
        Assert.Single(Lines(screen, "object", "Root_M"));
        Assert.Empty(Lines(screen, "object", "DavidMesh"));
        Assert.EndsWith("Health 0.0", Lines(screen, "text", "HpText")[0]);
        Assert.EndsWith("You died", Lines(screen, "text", "DeadText")[0]);
        Assert.True(World.Ins.celebrate.isPlaying && !World.Ins.Music.isPlaying);

        // Retry shows an ad, destroys the dropped items, leaves no T-rex, and puts David back at
        // the origin with Health 100.0 and his mesh back.
        string output = Play("click Retry", "wait 2");
        Assert.Contains("ad shown", output);
        Assert.True(katana == null && scooter == null);
        Assert.All(EnemyManager.Ins.Enemys.Values, e => Assert.NotEqual(EnemyType.Trex, e.enemyType));
        Assert.Equal(Vector3.zero, David.position);
        Assert.False(DavidController.Ins.Dead || RagController.Ins.IsRag);
        screen = Screen();
        Assert.EndsWith("Health 100.0", Lines(screen, "text", "HpText")[0]);
        Assert.Single(Lines(screen, "object", "DavidMesh"));
        Assert.Empty(Lines(screen, "text", "DeadText"));
    }

    [Fact]
    public void ShowDamageShowsTheValueOverTheTransformForASecond()
    {
        Enemy enemy = Put(EnemyType.Giraffe, 0.6f, 10);
        // 12.34 shows as "12.3". After half a second the label is within 50 pixels of the enemy's
        // screen point, and after 1.1 seconds it is gone.
        ShowDamage.Ins.Show(enemy.transform, 12.34f);
        Play("wait 0.5");
        Vector3 at = LerpCamera.Ins.thisCamera.WorldToScreenPoint(enemy.transform.position);
        Assert.EndsWith(" 12.3", Lines(Screen(), "text", "DamageLabel(Clone)").Single());
        Assert.True(Vector2.Distance(at, Find<DamageTextScript>().transform.position) < 50);
        Play("wait 0.6");
        Assert.Empty(Lines(Screen(), "text", "DamageLabel(Clone)"));
    }

    // The rules underneath

    [Fact]
    public void EnemyKindsAndLevelsFollowTheRankOfDavidsDistance()
    {
        foreach (float distance in new[] { 0f, 49f, 50f, 175f, 400f })
        {
            // The rank is floor(distance / 50): 0 and 49 give 0, 50 gives 1, 175 gives 3 and 400
            // gives 8. Sixty draws at each distance must produce exactly the kinds whose rank is
            // at most that.
            int rank = Mathf.FloorToInt(distance / 50);
            var made = Enumerable.Range(0, 60).Select(i => EnemyDefine.Ins.CreateValidEnemy(distance)).ToList();
            var dics = EnemyDefine.Ins.EnemyDics;
            Assert.Equal(dics.Keys.Where(k => dics[k].Rank <= rank).OrderBy(k => k), made.Select(e => e.enemyType).Distinct().OrderBy(k => k));
            foreach (Enemy e in made)
            {
                // The level is the distance rank minus the kind's rank plus 1, and durability
                // grows by 1.1 per level above 1, checked to within 0.1%.
                int level = rank - (int)dics[e.enemyType].Rank + 1;
                Assert.EndsWith(" Lv" + level, e.InfoText.text);
                float durability = dics[e.enemyType].Durability * Mathf.Pow(1.1f, level - 1);
                Assert.InRange(e.Durability, durability * 0.999f, durability * 1.001f);
            }
        }
        EnemyPerformance c = EnemyDefine.Ins.GetEnemyConsiderLevel(EnemyType.Cheetah, 3), h = EnemyDefine.Ins.GetEnemyConsiderLevel(EnemyType.Hyena, 1);
        // Cheetah level 3 scales by 1.1² = 1.21, so its power 18.15 and durability 121 fit bases
        // of 15 and 100. Only the cheetah is Active.
        Assert.Equal((18.15f, 121f, 144f, true), (c.Power, c.Durability, c.Coin, c.Active));
        Assert.Equal((10f, 100f, 100f, false), (h.Power, h.Durability, h.Coin, h.Active));
    }

    [Fact]
    public void EnemyManagerChoosesByDistanceSightAndLineOfSight()
    {
        // Set writes distance, sight and line of sight by hand, so the choosers are tested without
        // play. Here a is at 30 and both in sight and reachable, b is at 10 and only in sight, c
        // is at 50 and only reachable, and d is at 5 and both.
        Enemy Set(float z, bool inSite, bool reachRay)
        {
            Enemy e = Put(EnemyType.Hyena, 0, z);
            (e.DistanceWIthDavid, e.InSite, e.ReachRay) = (z, inSite, reachRay);
            return e;
        }
        Enemy a = Set(30, true, true), b = Set(10, true, false), c = Set(50, false, true), d = Set(5, true, true);
        EnemyManager m = EnemyManager.Ins;
        Enemy[] Of(Dictionary<string, Enemy> chosen) => chosen.Values.ToArray();

        // The farthest enemy ignores sight: c at 50 wins until it is removed, then a at 30 does.
        Assert.Equal(c, m.GetFarestEnmey());
        Assert.Equal(d, m.GetInSiteAndNearestEnmey());
        // Chosen enemies come nearest first and are cut to the count. In sight within 20 gives d
        // and b. Reachable within 40 gives d alone for a count of 1, and d then a for a count of
        // 5.
        Assert.Equal(new[] { d, b }, Of(m.GetInSiteAndNearestEnmey(2)));
        Assert.Equal(new[] { d, b }, Of(m.GetInSiteAndInDistanceEnmey(20, 5)));
        Assert.Equal(new[] { d }, Of(m.GetReachRayAndInDistanceEnmey(40, 1)));
        Assert.Equal(new[] { d, a }, Of(m.GetReachRayAndInDistanceEnmey(40, 5)));
        // Distance is measured from the given point: from z 40 within 10 only a and c qualify,
        // each exactly 10 away. From the origin within 100, cut to two, the result is d and b.
        Assert.Equal(new[] { a, c }, Of(m.GetInDistanceEnmey(new Vector3(0, 0, 40), 10, 3)));
        Assert.Equal(new[] { d, b }, Of(m.GetInDistanceEnmey(Vector3.zero, 100, 2)));
        m.RemoveEnemy(c);
        Assert.Equal(a, m.GetFarestEnmey());
    }

    [Fact]
    public void DurabilityStaysBetweenZeroAndItsMaximumAndZeroMeansBroken()
    {
        // The giraffe starts at its maximum of 150. Taking 50 leaves 100 and returns false. Adding
        // 100 stops at 150. Taking 150 reaches 0 and returns true, and taking 10 more stays at 0
        // and still returns true.
        Enemy e = Put(EnemyType.Giraffe, 0, 30);
        Assert.False(e.ChangeDurability(-50));
        Assert.Equal(100, e.Durability);
        Assert.False(e.ChangeDurability(100));
        Assert.Equal(150, e.Durability);
        Assert.True(e.ChangeDurability(-150));
        Assert.Equal(0, e.Durability);
        Assert.True(e.ChangeDurability(-10));
        Assert.Equal(0, e.Durability);
    }

    [Fact]
    public void SitesAreTheSameOnlyWhenSizeDistanceAndLockOnCountAllMatch()
    {
        var size = new Vector2(200, 200);
        SiteManager s = SiteManager.Ins;
        // Sites count as the same only when size, distance and lock-on count all match; a change
        // in any one of the three makes them differ.
        Assert.True(s.IsSameSite(new SiteInfo(size, 40, 2), new SiteInfo(size, 40, 2)));
        Assert.False(s.IsSameSite(new SiteInfo(size, 40, 2), new SiteInfo(new Vector2(200, 300), 40, 2)));
        Assert.False(s.IsSameSite(new SiteInfo(size, 40, 2), new SiteInfo(size, 44, 2)));
        Assert.False(s.IsSameSite(new SiteInfo(size, 40, 2), new SiteInfo(size, 40, 3)));
    }
}
