/*
 * Puts David in vehicles through the same script commands a player uses, then checks the vehicle
 * physics and the rider's state. Vehicles and enemies are made straight from their define prefabs
 * and placed. A vehicle is then taken by pressing its take icon, which seats David. Speed reads
 * signed forward velocity, so driving, braking and reversing can each be measured. Loops over
 * several types call Restart before each case so that objects from the previous case are not
 * reused. Singletons such as DavidController, CameraScript and RagController are read for state
 * the screen text doesn't show.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleTests : GameTest
{
    /// <summary>A vehicle from its prefab under Vehicles, as ItemPanel.TapPanel makes one, placed and turned.</summary>
    static Vehicle Spawn(ItemType type, Vector3 at, float yaw = 0)
    {
        GameObject g = Object.Instantiate(ItemDefine.Ins.GetPrefab(type));
        g.transform.position = at;
        g.transform.rotation = Quaternion.Euler(0, yaw, 0);
        g.transform.SetParent(Vehicles.Ins.transform);
        return g.GetComponent<Vehicle>();
    }

    static Enemy Place(EnemyType type, Vector3 at)
    {
        // The enemy is created at level 1 and only then moved to the requested spot.
        Enemy enemy = EnemyDefine.Ins.CreateEnemy(type, 1);
        enemy.transform.position = at;
        return enemy;
    }

    /// <summary>
    /// Commands address an object by "#" and its Unity instance id, which is unique even when
    /// several clones share a name.
    /// </summary>
    static string Id(Component c) => "#" + c.gameObject.GetInstanceID();

    /// <summary>Lets the thing's take icon show, taps it and returns the screen.</summary>
    string Take(Thing thing)
    {
        // The first wait lets the take icon appear before it is pressed; the second lets the take
        // finish before the screen is read.
        Play("wait 1");
        return Play("down " + Id(thing.TakeImage), "wait 1", "screen");
    }

    /// <summary>A handgun taken in hand.</summary>
    Arm TakeHandgun()
    {
        GameObject g = Object.Instantiate(ItemDefine.Ins.GetPrefab(ItemType.Handgun), new Vector3(0, 0.1f, 1.5f), Quaternion.identity);
        g.transform.SetParent(Arms.Ins.transform);
        Arm gun = g.GetComponent<Arm>();
        Take(gun);
        Assert.Equal(gun, ArmManager.Ins.currentArm);
        return gun;
    }

    /// <summary>
    /// Positive while driving forward and negative in reverse, which is what the reverse and
    /// braking checks compare against.
    /// </summary>
    static float Speed(Vehicle v) => Vector3.Dot(v.rigid.velocity, v.transform.forward);

    [Fact]
    public void GettingInSeatsDavidHidesHisWeaponFollowsTheVehicleAndShowsItsControls()
    {
        var cases = new Dictionary<ItemType, string>
        {
            { ItemType.Scooter, "GetOff Left Right Accel Back Stop" },
            { ItemType.Truck, "GetOff Left Right Accel Back Stop" },
            { ItemType.Tank, "GetOff Left Right Accel Back Stop TankFire" },
            { ItemType.AirPlane, "GetOff Accel Stop Move" },
        };
        // Each vehicle is taken while a handgun is held, so hiding the weapon is checked for every
        // type.
        foreach (var (type, controls) in cases)
        {
            Restart();
            TakeHandgun();
            Vehicle v = Spawn(type, new Vector3(0, 0, 6));
            string screen = Take(v);

            Assert.Equal(v, DavidController.Ins.currentVehicle);
            Assert.Empty(Lines(screen, "object", "DavidMesh"));
            Assert.Single(Lines(screen, "object", "RidingDavid"));
            Assert.Empty(Lines(screen, "object", "Handgun(Clone)"));
            // The camera must chase the vehicle's CameraPos and settle between 2 and 5 units from
            // it.
            Assert.Equal(v.CameraPos, CameraScript.Ins.ChaseTransform);
            Assert.InRange(Vector3.Distance(Camera.main.transform.position, v.CameraPos.position), 2, 5);
            Assert.Equal(controls, string.Join(" ", Controls(screen)));
        }
    }

    [Fact]
    public void TheTruckAndTheTankDriveSteerStopAndReverseAndRollToAStopWhenLeft()
    {
        foreach (ItemType type in new[] { ItemType.Truck, ItemType.Tank })
        {
            Restart();
            // Turned 180 degrees it faces -z, so four seconds of forward driving from z 6 must
            // carry it past z -5.
            Vehicle v = Spawn(type, new Vector3(0, 0, 6), 180);
            Take(v);

            string screen = Play("down Accel", "wait 4", "screen");
            // VehiclePower is read as km/h, so dividing by 3.6 gives the top speed in m/s; for
            // example, 320 gives about 88.9.
            Assert.InRange(Speed(v), 8, v.VehiclePower / 3.6f);
            Assert.True(v.transform.position.z < -5);
            // The first screen line holds the camera, which must have turned with the vehicle.
            Assert.Contains("rotation (0, 180, 0)", screen.Split('\n')[0]);

            Play("down Left", "wait 1", "up Left");
            float yaw = v.transform.eulerAngles.y;
            // Steering left from a yaw of 180 lowers it, and one second of steering must land it
            // between 90 and 170.
            Assert.InRange(yaw, 90, 170);
            Assert.InRange(Mathf.DeltaAngle(CameraScript.Ins.transform.eulerAngles.y, yaw), -10, 10);

            float before = Speed(v);
            Play("up Accel", "down Stop", "wait 0.5", "up Stop");
            // Half a second on Stop must take off more than 30 percent of the speed.
            Assert.True(Speed(v) < before * 0.7f);

            Play("down Back", "wait 4");
            Assert.True(Speed(v) < -1);

            // Once David is off, six seconds of coasting must leave the vehicle nearly still.
            Play("up Back", "click GetOff", "wait 6");
            Assert.Null(DavidController.Ins.currentVehicle);
            Assert.True(v.rigid.velocity.magnitude < 0.1f);
        }
    }

    [Fact]
    public void TheAirPlaneTakesOffClimbsTurnsAndSlowsDown()
    {
        Vehicle plane = Spawn(ItemType.AirPlane, new Vector3(0, 0, 8), 180);
        Take(plane);

        Play("down Accel", "wait 5");
        float speed = Speed(plane);
        Assert.True(speed > 30);
        // A downward drag on Move must make the plane climb above 10 m within 1.5 s.
        Play("drag Move 0 -100", "wait 1.5", "drop Move");
        Assert.True(plane.transform.position.y > 10);

        Play("drag Move 100 0", "wait 1", "drop Move");
        // A rightward drag must raise the yaw from 180 into the range 190 to 300.
        Assert.InRange(plane.transform.eulerAngles.y, 190, 300);

        speed = Speed(plane);
        Play("up Accel", "down Stop", "wait 1", "up Stop");
        Assert.True(Speed(plane) < speed * 0.7f);
    }

    [Fact]
    public void TheTankFiresAtTheLockedEnemyAtItsIntervalAndTheAmmoExplodesOnIt()
    {
        Vehicle tank = Spawn(ItemType.Tank, new Vector3(0, 0, 6));
        Take(tank);
        // The giraffe is placed 20 units ahead and slightly to the side, and it must be locked
        // after a second.
        Enemy giraffe = Place(EnemyType.Giraffe, new Vector3(0.6f, 0, 26));
        Play("wait 1");
        Assert.Contains(giraffe, SiteManager.Ins.GetLockedEnemys().Values);

        // A set keeps each shell once, even though it is seen in several polls while it flies.
        var shots = new HashSet<TankAmmo>();
        bool exploded = false;
        Play("down TankFire");
        // 25 polls of 0.1 s hold fire for 2.5 s, and exactly three shells in that time pins the
        // firing interval. Each poll also checks for an explosion, because it may not last long.
        for (int i = 0; i < 25; i++)
        {
            string screen = Play("wait 0.1", "screen");
            shots.UnionWith(World.Ins.GetComponentsInChildren<TankAmmo>());
            exploded |= Lines(screen, "object", "Explosion").Length > 0;
        }
        Play("up TankFire");

        Assert.Equal(3, shots.Count);
        Assert.True(exploded);
        Assert.True(giraffe.Dead);
        Assert.True(giraffe.RagBody.activeInHierarchy);
    }

    [Fact]
    public void DrivingFastIntoAnEnemyKillsItAndThrowsItAsARagDoll()
    {
        Vehicle truck = Spawn(ItemType.Truck, new Vector3(0, 0, 6), 180);
        Take(truck);
        Enemy cheetah = Place(EnemyType.Cheetah, new Vector3(0, 0, -30));
        // The trailing space keeps this id from matching a longer id that starts with the same
        // digits.
        string mesh = Id(cheetah.GetComponentInChildren<SkinnedMeshRenderer>()) + " ";

        string screen = Play("down Accel", "wait 5", "screen");

        Assert.True(cheetah.Dead);
        Assert.Single(Lines(screen, "object", "CheetahRag"));
        // The living skinned mesh must be gone from the screen, replaced by the CheetahRag object.
        Assert.DoesNotContain(mesh, screen);
        Assert.True(cheetah.RagBody.activeInHierarchy);
    }

    [Fact]
    public void GettingOffHighUpGivesBackTheControlsAndWeaponAndDavidFallsLandsAsARagDollAndGetsUp()
    {
        TakeHandgun();
        Vehicle plane = Spawn(ItemType.AirPlane, new Vector3(0, 0, 8), 180);
        Take(plane);
        Play("down Accel", "wait 5", "drag Move 0 -100", "wait 1.5", "drop Move", "up Accel");
        float height = plane.transform.position.y;
        Assert.True(height > 15);

        string screen = Play("click GetOff", "wait 1", "screen");
        Assert.Null(DavidController.Ins.currentVehicle);
        Assert.Equal("Turn Aim Throw Fire Move", string.Join(" ", Controls(screen)));
        Assert.Single(Lines(screen, "object", "Handgun(Clone)"));
        Assert.Single(Lines(screen, "object", "DavidMesh"));
        // Right after getting off, David is still in the air, between 1 m and the plane's height.
        Assert.InRange(DavidController.Ins.transform.position.y, 1, height);

        // The test polls for up to 4 s until the fall turns David into a ragdoll.
        for (int i = 0; i < 40 && !RagController.Ins.IsRag; i++) Play("wait 0.1");
        Assert.True(RagController.Ins.IsRag);
        screen = Play("wait 1", "screen");
        // Root_M shows the rag skeleton while the normal mesh is hidden.
        Assert.Single(Lines(screen, "object", "Root_M"));
        Assert.Empty(Lines(screen, "object", "DavidMesh"));
        // Four more seconds must be enough for him to get up and show his normal mesh again.
        screen = Play("wait 4", "screen");
        Assert.False(RagController.Ins.IsRag);
        Assert.Single(Lines(screen, "object", "DavidMesh"));
    }

    [Fact]
    public void OnlyAVehicleFasterThanSevenMetresASecondRunsOverAnEnemySlowerItStopsAndCrowdingEnemiesDontPushItIntoTheGround()
    {
        // The speeds 6.8 and 7.4 m/s sit on either side of the 7 m/s threshold in the test's name.
        foreach (var (speed, hurt) in new[] { (6.8f, false), (7.4f, true) })
        {
            Restart();
            Vehicle scooter = Spawn(ItemType.Scooter, new Vector3(0, 0, 6), 180);
            Take(scooter);
            Enemy man = Place(EnemyType.Man, new Vector3(0, 0, 2));
            // The velocity is set directly, and the man stands 4 units ahead of the scooter, which
            // faces -z from z 6.
            scooter.rigid.velocity = scooter.transform.forward * speed;
            Play("wait 0.6");

            float damage = man.MaxDurability - man.Durability;
            if (hurt)
            {
                // A hit deals the vehicle's full VehiclePower as damage.
                Assert.Equal(scooter.VehiclePower, damage);
            }
            else
            {
                Assert.Equal(0, damage);
                Assert.True(scooter.rigid.velocity.magnitude < 0.5f);

                // A creature is placed at the stopped scooter's spot to crowd it; the scooter must
                // stay within 0.05 of the ground and keep its rider.
                Place(EnemyType.Creature, scooter.transform.position);
                Play("wait 3");
                Assert.Equal(0, scooter.transform.position.y, 0.05f);
                Assert.Equal(scooter, DavidController.Ins.currentVehicle);
            }
        }
    }

    [Fact]
    public void AVehicleDrivesUpToTheSpeedOfItsLevel()
    {
        // The level is set before spawning, so the spawned scooter shows Lv3 and carries that
        // level's power.
        SaveDataManager.ChangedItemLevel(ItemType.Scooter, 3);
        Vehicle scooter = Spawn(ItemType.Scooter, new Vector3(0, 0, 6), 180);
        Assert.Contains("Scooter Lv3", Play("wait 1", "screen"));
        Take(scooter);
        Assert.Equal(320, scooter.VehiclePower);

        Play("down Accel", "wait 6");
        // The top speed must reach 320 / 3.6, about 88.9 m/s, to within 0.5 without going over.
        Assert.InRange(Speed(scooter), 320 / 3.6f - 0.5f, 320 / 3.6f);
    }
}
