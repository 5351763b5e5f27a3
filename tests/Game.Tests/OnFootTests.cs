/*
 * Drives David on foot with GameTest's typed commands and checks the results both on the printed
 * screen and on live scene objects. Each test starts from a fresh game that has already run for
 * one second. Drop places a weapon by instantiating its prefab and parenting it under Arms as a
 * lying item, and TakeFirst then presses the first take icon the screen lists. The movement and
 * camera tests read positions and Euler angles after the sticks are released. The last two tests
 * call the trajectory maths and the viewport checks directly with chosen numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Walking, looking round, taking, aiming and throwing weapons (issue 3).</summary>
public class OnFootTests : GameTest
{
    /// <summary>
    /// One second of play lets the scene settle before any command, so the positions and angles
    /// that follow start from rest.
    /// </summary>
    public OnFootTests() => Play("wait 1");

    Transform David => Find<DavidController>().transform;
    Camera MainCamera => Camera.main;

    /// <summary>A weapon from its prefab, as ItemPanel.TapPanel drops it.</summary>
    GameObject Drop(ItemType type, Vector3 position)
    {
        GameObject g = Object.Instantiate(ItemDefine.Ins.GetPrefab(type));
        g.transform.position = position;
        // Parenting under Arms puts the weapon where lying weapons are kept. Test 175 relies on
        // this when it expects a dropped weapon to return there.
        g.transform.SetParent(Arms.Ins.transform);
        return g;
    }

    /// <summary>
    /// A screen line reads kind, name, then id, so the third space-separated token is the id that
    /// "down" expects. This works only for names without spaces, and it throws when no line
    /// matches.
    /// </summary>
    static string Id(string screen, string kind, string name) => Lines(screen, kind, name)[0].Split(' ')[2];

    /// <summary>Takes the weapon whose take icon comes first on the screen.</summary>
    void TakeFirst() => Play("down " + Id(Play("wait 0.1", "screen"), "image", "TakeImage(Clone)"), "wait 0.5");

    [Fact]
    public void TheMoveStickWalksDavidForwardAndSidewaysUntilTheFingerLifts()
    {
        // Dragging Move 100 units up for one second should carry David 2 to 4 metres along z with
        // no sideways drift. The extra second after the drop checks that he stops once the finger
        // lifts.
        Play("drag Move 0 100", "wait 1", "drop Move");
        Vector3 forward = David.position;
        Play("wait 1");
        Vector3 stopped = David.position;
        Play("wait 1");

        Assert.InRange(forward.z, 2, 4);
        Assert.InRange(forward.x, -0.01f, 0.01f);
        Assert.InRange(Vector3.Distance(stopped, David.position), 0, 0.05f);

        // The same drag pointed right moves him along x by a similar 2 to 4 metres.
        Play("drag Move 100 0", "wait 1", "drop Move", "wait 1");
        Assert.InRange(David.position.x - stopped.x, 2, 4);
    }

    [Fact]
    public void TheRotateStickTurnsAndTiltsTheCameraWithinItsLimitsAndTurnTurnsItHalfRound()
    {
        // A 100-unit sideways drag on Rotate for half a second should turn the camera 30 to 60
        // degrees of yaw.
        Play("drag Rotate 100 0", "wait 0.5", "drop Rotate", "wait 1");
        float yaw = MainCamera.transform.eulerAngles.y;
        Assert.InRange(yaw, 30, 60);

        Play("drag Rotate 0 100", "wait 3", "drop Rotate", "wait 1");
        // Unity reports Euler angles in 0..360, so the upward limit reads 310, which is -50
        // degrees, and the downward limit reads 50. Three seconds of dragging is long enough to
        // press against each limit.
        Assert.Equal(310, MainCamera.transform.eulerAngles.x, 0.5f);
        Play("drag Rotate 0 -100", "wait 3", "drop Rotate", "wait 1");
        Assert.Equal(50, MainCamera.transform.eulerAngles.x, 0.5f);

        Play("click Turn", "wait 1");
        // DeltaAngle takes the shortest signed difference, so a half turn reads 180 within 4
        // degrees whichever way the yaw wrapped.
        Assert.Equal(180, Mathf.Abs(Mathf.DeltaAngle(yaw, MainCamera.transform.eulerAngles.y)), 4f);
    }

    [Fact]
    public void TheCameraFollowsDavidTheBuildingStopsHimHeWalksAlongItAndBehindHimItPullsTheCameraIn()
    {
        Play("drag Move 0 150", "wait 5", "wait 0.1");
        // While he walks, the camera trails 3.5 metres behind David on z, within 0.6.
        Assert.Equal(David.position.z - 3.5f, MainCamera.transform.position.z, 0.6f);

        Play("wait 5.5", "drop Move", "wait 1");
        // Five and a half more seconds of walking forward leave him pressed against the building's
        // face at z 29.7.
        Assert.Equal(29.7f, David.position.z, 0.01f);

        Play("drag Move 100 0", "wait 1", "drop Move", "click Turn", "wait 1");
        Assert.InRange(David.position.x, 2, 4);
        // After sidestepping along the wall and turning, the camera would sit beyond the building,
        // so it is pulled in to the wall at z 30.
        Assert.Equal(30, MainCamera.transform.position.z, 0.1f);
    }

    [Fact]
    public void AWeaponShowsItsLabelWithin18MetresAndItsTakeIconWithin12()
    {
        Drop(ItemType.AssaultRifle, new Vector3(0, 0, 15));
        string far = Play("wait 1", "screen");
        // At 15 metres the weapon is inside the 18-metre label range but outside the 12-metre take
        // range, so its label shows and no take icon does.
        Assert.Contains("AssaultRifle Lv0", Texts(far, "InfoText(Clone)"));
        Assert.Empty(Lines(far, "image", "TakeImage(Clone)"));

        // Walking 0.9 seconds brings him within 12 metres, so exactly one take icon appears.
        string near = Play("drag Move 0 150", "wait 0.9", "drop Move", "wait 1", "screen");
        Assert.Single(Lines(near, "image", "TakeImage(Clone)"));

        string behind = Play("click Turn", "wait 1", "screen");
        // With the camera turned away the weapon is off screen, so its label is hidden even though
        // it is close.
        Assert.DoesNotContain("AssaultRifle Lv0", Texts(behind, "InfoText(Clone)"));
    }

    [Fact]
    public void TakingAWeaponPutsItInHandAndChangesTheControlsAndSightAndTheFirstOneDrops()
    {
        GameObject rifle = Drop(ItemType.AssaultRifle, new Vector3(0, 0, 3));
        TakeFirst();
        string screen = Play("wait 1", "screen");

        Assert.Equal("AssaultRifle Lv0", Texts(screen, "HaveText").Single());
        // Controls lists buttons in its own fixed order, not screen order. A gun adds Aim and Fire
        // and drops Attack.
        Assert.Equal(new[] { "Turn", "Aim", "Throw", "Fire", "Move" }, Controls(screen));
        Assert.Same(Find<ArmManager>().RightHandPos, rifle.transform.parent);
        // The Site line ends with the size the screen prints, which differs from sizeDelta read
        // directly in the aiming test.
        Assert.EndsWith(" size 178x178", Lines(screen, "image", "Site").Single());

        Drop(ItemType.Katana, David.position + new Vector3(0, 0, 3));
        TakeFirst();
        screen = Play("wait 2", "screen");

        Assert.Equal("Katana Lv0", Texts(screen, "HaveText").Single());
        Assert.Equal(new[] { "Turn", "Throw", "Attack", "Move" }, Controls(screen));
        Assert.EndsWith(" size 533x533", Lines(screen, "image", "Site").Single());
        // Taking the katana lets go of the rifle: it goes back under Arms and comes to rest near
        // the ground.
        Assert.Same(Arms.Ins.transform, rifle.transform.parent);
        Assert.InRange(rifle.transform.position.y, 0, 0.2f);
    }

    [Fact]
    public void AimingNarrowsTheViewAndWidensTheSightWhileHeldAndDraggingOnAimTurnsTheCamera()
    {
        Drop(ItemType.AssaultRifle, new Vector3(0, 0, 3));
        TakeFirst();
        Play("down Aim", "wait 1");
        // Holding Aim narrows the field of view from 60 to 40 and grows the sight's sizeDelta from
        // 200 to 400. Both return when Aim is lifted.
        Assert.Equal(40, MainCamera.fieldOfView, 0.1f);
        Assert.Equal(new Vector2(400, 400), SiteManager.Ins.myRect.sizeDelta);

        Play("drag Aim 100 0", "wait 1", "drop Aim");
        // The same 100-unit drag that turns the Rotate stick 30 to 60 degrees turns only 7.5
        // degrees while dragging on Aim.
        Assert.Equal(7.5f, MainCamera.transform.eulerAngles.y, 0.5f);

        Play("up Aim", "wait 1");
        Assert.Equal(60, MainCamera.fieldOfView, 0.1f);
        Assert.Equal(new Vector2(200, 200), SiteManager.Ins.myRect.sizeDelta);
    }

    [Fact]
    public void AimingTheSniperZoomsToTenWithTheScopeAndItsOwnControls()
    {
        Drop(ItemType.Sniper, new Vector3(0, 0, 3));
        TakeFirst();
        string aimed = Play("down Aim", "wait 1", "screen");

        Assert.Equal(10, MainCamera.fieldOfView, 0.1f);
        Assert.EndsWith(" size 1706x960", Lines(aimed, "image", "ScopeA").Single());
        Assert.EndsWith(" size 1706x960", Lines(aimed, "image", "ScopeD").Single());
        // While the sniper aims, only Aim and Fire stay on screen and the two scope images cover
        // it. All of these return to the normal rifle set on release.
        Assert.Equal(new[] { "Aim", "Fire" }, Controls(aimed));

        string released = Play("up Aim", "wait 1", "screen");
        Assert.Equal(60, MainCamera.fieldOfView, 0.1f);
        Assert.Empty(Lines(released, "image", "ScopeA").Concat(Lines(released, "image", "ScopeD")));
        Assert.Equal(new[] { "Turn", "Aim", "Throw", "Fire", "Move" }, Controls(released));
    }

    [Fact]
    public void HoldingThrowShowsTheTrajectoryAndLiftingThrowsTheWeaponAlongIt()
    {
        GameObject rifle = Drop(ItemType.AssaultRifle, new Vector3(0, 0, 3));
        TakeFirst();
        string held = Play("down Throw", "wait 0.5", "screen");
        string[] marks = Lines(held, "object", "Trajectory(Clone)");
        // Ten mark objects and a ten-point line show the path. Index 9 is its last point, taken
        // here as the landing spot.
        Assert.Equal(10, marks.Length);
        Assert.Contains("line of 10", Lines(held, "object", "TrajectoriesLine(Clone)").Single());
        float shortEnd = ArmManager.Ins.Trajectories[9].position.z;

        Play("wait 0.5");
        Vector3 predicted = ArmManager.Ins.Trajectories[9].position;
        // Holding Throw longer throws harder, so after another half second the landing point has
        // moved more than a metre further along z.
        Assert.True(predicted.z > shortEnd + 1);

        string thrown = Play("up Throw", "wait 3", "screen");
        Assert.Empty(Lines(thrown, "object", "Trajectory(Clone)"));
        Assert.Equal("", Texts(thrown, "HaveText").Single());
        // After the throw the hand is empty, so HaveText is blank and the controls fall back to
        // the bare-handed Turn, Attack and Move.
        Assert.Equal(new[] { "Turn", "Attack", "Move" }, Controls(thrown));
        Assert.InRange(rifle.transform.position.y, 0, 0.2f);
        // The weapon should land near the last prediction, allowing 1 metre short and 2.5 metres
        // long.
        Assert.InRange(rifle.transform.position.z, predicted.z - 1, predicted.z + 2.5f);
    }

    [Fact]
    public void AddArmDropsFiftyRiflesOfWhichTheItemAmountStaysAndFarOnesGo()
    {
        Play("click AddArm");
        // AddArm places 50 assault rifles at once.
        Assert.Equal(50, ItemManager.Ins.arms.Count);

        string kept = Play("wait 5", "screen");
        // The default item amount is Middle, which gives 10 items according to the settings table
        // in the shop tests. After five seconds the field is trimmed to that count.
        Assert.Equal(10, Lines(kept, "object", "AssaultRifle(Clone)").Length);

        string far = Play("click Warp", "wait 2", "screen");
        // Warp moves David to x 400, out of range of every rifle, and they are all removed.
        Assert.Empty(Lines(far, "object", "AssaultRifle(Clone)"));
    }

    [Fact]
    public void TheTrajectoryIsTheForcesFirstStepThenGravity()
    {
        Vector3 start = new Vector3(1, 2, 3);
        Vector3 force = new Vector3(0, 200, 400);

        // At time 0 the result is the start point, whatever the force.
        Assert.Equal(start, TrajectoryCalculate.Force(start, force, 1, Physics.gravity, 1, 0));
        Vector3 oneSecond = TrajectoryCalculate.Force(start, force, 2, new Vector3(0, -10, 0), 1, 1);
        // With mass 2, a force of (0, 200, 400) gives a first step of force / 2 × fixedDeltaTime.
        // That is (0, 2, 4) when fixedDeltaTime is 0.02. One second of that velocity under gravity
        // (0, -10, 0) adds (0, 2 - 5, 4) to the start.
        Assert.Equal(new Vector3(1, 2 + 2 - 5, 3 + 4), oneSecond);
        // This states the rule in general: Force equals Velocity fed with that first step of
        // velocity.
        Assert.Equal(TrajectoryCalculate.Velocity(start, force / 2 * Time.fixedDeltaTime, Physics.gravity, 1, 0.5f),
            TrajectoryCalculate.Force(start, force, 2, Physics.gravity, 1, 0.5f));
    }

    [Fact]
    public void TheCameraAndSightChecksKeepTheirBounds()
    {
        ThingManager things = ThingManager.Ins;

        // Arguments are viewport points with depth in z. A point counts as in camera when its
        // depth is positive and x lies within 0..1, unless a margin widens the range, as 0.1 does
        // for x 1.05.
        Assert.True(things.CheckInCamera(new Vector3(0, 1, 0.1f)));
        Assert.False(things.CheckInCamera(new Vector3(0.5f, 0.5f, -0.1f)));
        Assert.False(things.CheckInCamera(new Vector3(1.05f, 0.5f, 5)));
        Assert.True(things.CheckInCamera(new Vector3(1.05f, 0.5f, 5), 0.1f));

        Vector3 min = new Vector3(0.4f, 0.4f), max = new Vector3(0.6f, 0.6f);
        Assert.True(things.CheckInSite(new Vector3(0.5f, 0.5f, 3), min, max));
        // A depth of 2.9 fails where 3 passes, so a point must be about 3 or more away to sit in
        // the sight.
        Assert.False(things.CheckInSite(new Vector3(0.5f, 0.5f, 2.9f), min, max));
        Assert.False(things.CheckInSite(new Vector3(0.39f, 0.5f, 10), min, max));
        Assert.False(things.CheckInSite(new Vector3(0.5f, 0.61f, 10), min, max));
        // A margin of 0.02 widens the min..max box enough to admit y 0.61 against a max of 0.6.
        Assert.True(things.CheckInSite(new Vector3(0.5f, 0.61f, 10), min, max, 0.02f));
    }
}
