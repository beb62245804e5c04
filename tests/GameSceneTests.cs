/*
 * Drives the game scene end to end, one fact per job of the scene. Each test first builds a level,
 * either from a numbered level file or from a MapStruct filled in code. It then loads the level,
 * feeds it scripted input and frame waits, and asserts on scene objects, UI panels, guard states,
 * animator flags and audio. The helpers come in through the static import and act on scene state
 * that is not reset between calls, so every test begins with its own load, which replaces the
 * previous level. Where an input axis is set directly instead of through Run, the test sets it
 * back to 0 itself before the next scripted step.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static S;
using GS = EvilGard.GuardState;

/// <summary>
/// One test per job of the game scene (shared/jobs.md 1-24), each through the example host.
/// </summary>
public class GameSceneTests
{
    [Fact]
    public void Job01_LoadTrainingLevel_BuildsEveryObjectOfTheFile()
    {
        // A null map with a level number loads that saved level file; Job02 writes level 21 and
        // reads it back the same way.
        Load(null, 1);
        Assert.False(C.loadingScreen.activeSelf);
        Assert.Equal("Reach the goal with at least one player alive", Wfc.currentTipsMsg);
        Assert.Equal(2, Wfc.mapObjectives.Count);

        // Blocks: six faces each, turned by their neighbours (top trim of an inner and an edge block).
        Transform Block(float x, float z) => Wfc.staticMapContainer.Cast<Transform>().First(t => t.position == new Vector3(x, 0, z));
        Assert.Equal(6, Block(1, 1).childCount);
        // The first face of the inner block at (1,1) and of the edge block at (0,3) must point
        // different ways, which shows the faces are oriented by what surrounds each block.
        Assert.NotEqual(Block(1, 1).GetChild(0).localRotation * Vector3.up, Block(0, 3).GetChild(0).localRotation * Vector3.up);
        Assert.Equal(CityWFC.MapGenericConstants.staticBlock, Wfc.findCell(new Vector3(2, 1, 7)).gObjType);
        CellData ramp = Wfc.findCell(new Vector3(3, 1, 7));
        Assert.Equal(CityWFC.MapGenericConstants.staticRamp, ramp.gObjType);
        // The xUnit precision argument compares to one decimal place, which absorbs float noise
        // from the Euler conversion.
        Assert.Equal(270f, ramp.gObj.transform.eulerAngles.y, 1);

        Assert.Equal(2, M.players.Count);
        Assert.False(C.BluePlayerBtn.activeSelf);
        Assert.Equal(new Vector3(1, 1.53f, 4), P(1).startPosition);
        EvilGard guard = G();
        Assert.Equal(LaserSoldiersColor.White, guard.soldiersColor);
        Assert.False(guard.loopPatrol);
        Assert.Equal("p1", guard.mapPathId);
        Assert.True(guard.canPatrol);

        Assert.Equal(new Vector3(5, 1, 6), Spawned<EndGoal>().Single().transform.position);
        Assert.Single(Spawned<DropGoal>());
        Assert.Single(Spawned<SecurityCamera>());
        // Pickups are compared as an ordered sequence, so this also checks that they spawn in file
        // order.
        Assert.Equal(new[] { PickupType.grenade, PickupType.knife, PickupType.riffle, PickupType.gun }, Spawned<WeaponPickup>().Select(w => w.type));
        LaserGateOpener gate = Spawned<LaserGateOpener>().Single();
        Assert.Equal((true, LaserSoldiersColor.Blue), (gate.startStat, gate.laserColor));
        PlatformMoveCtr platform = Spawned<PlatformMoveCtr>().Single();
        // Packing three fields into one tuple gives a single assertion whose failure message shows
        // all three values.
        Assert.Equal((1, PlatformMoveCtr.PlatformStat.Off, 2), (platform.PlatformCode, platform.currentStat, platform.positions.Count));
        Assert.Equal(1, Spawned<PlatformSwitchCtr>().Single().switchCode);

        // A block on the top layer is built; a later load builds its file anew.
        MapStruct top = Floor(1, 1, 0, 0);
        // Uses the last layer under maxY, so the upper bound of the build loop is exercised.
        top.staticBLocks.Add(I(2, MapMakerWFC.maxY - 1, 2));
        Load(top);
        Assert.Equal(6, Wfc.findCell(new Vector3(2, MapMakerWFC.maxY - 1, 2)).gObj.transform.childCount);
        top.weaponsPickup.Add(I(0, 1, 0, (int)PickupType.knife));
        // After the extra knife is written to file 20, setting loadGenerated makes the running
        // scene load again; exactly one pickup within 0.5 s shows the fresh file was read, not the
        // old objects kept.
        Write(top, 20);
        Wfc.loadGenerated = true;
        Assert.True(Until(() => Spawned<WeaponPickup>().Count == 1, 0.5f));
    }

    [Fact]
    public void Job02_ExportHandBuiltLevel_LoadsBackTheSameObjects()
    {
        // A minimal load first, so that Wfc, its staticMap and the template containers cloned
        // below exist.
        Load(Floor(1, 1, 0, 0));
        Transform level = new GameObject("Level21").transform;
        level.SetParent(Wfc.staticMap);
        // Clones the template when one is given, otherwise makes an empty object with the given
        // name. Either way it parents the result under the level or the given parent and sets
        // world position and yaw.
        GameObject Add(string name, float x, float y, float z, float rot = 0, GameObject template = null, Transform parent = null)
        {
            // The Unity object-to-bool conversion treats a null template as false, which selects
            // the empty named object.
            GameObject o = template ? Object.Instantiate(template, parent ?? level) : new GameObject(name);
            o.transform.SetParent(parent ?? level);
            o.transform.position = new Vector3(x, y, z);
            o.transform.eulerAngles = new Vector3(0, rot, 0);
            return o;
        }
        Transform blocks = Add("StaticBlock", 0, 0, 0).transform;
        // Four ground blocks along z = 2; the last, at x = 4, is the one checked after the reload.
        for (int x = 1; x <= 4; x++) Add("blue", x, 0, 2, parent: blocks);
        Add("Ramp", 5, 0, 2, 90, parent: blocks);
        // The start marker sits on the ground at (1,0,2) and comes back as the start position
        // (1,1.53,2).
        Add("StartContainer", 1, 0, 2);
        Add(null, 4, 1, 2, template: Wfc.endGoalContainer);
        Add(null, 2, 1, 2, template: Wfc.dropBodyContainer);
        Add(null, 1.5f, 3, 0, 45, Wfc.cameraContainer);
        Add(null, 3, 1, 3, template: Wfc.KnifeContainer);
        Add(null, 3, 1, 1, template: Wfc.RiffleContainer);
        // The guard's path id "r1" must match the MapPathId on the route object, so the route's
        // children a and b come back as its path, in child order.
        EvilGard guard = Add(null, 3, 0.5f, 2, 90, Wfc.guardModel).GetComponent<EvilGard>();
        guard.soldiersColor = LaserSoldiersColor.Green;
        guard.loopPatrol = true;
        guard.mapPathId = "r1";
        GameObject route = Add("Route", 0, 0, 0);
        Add("a", 3, 0.5f, 4, parent: route.transform);
        Add("b", 1, 0.5f, 4, parent: route.transform);
        route.AddComponent<MapPathId>().pathId = "r1";
        LaserGateOpener gate = Add(null, 2, 1, 3, 180, Wfc.LaserContainer).GetComponent<LaserGateOpener>();
        gate.laserColor = LaserSoldiersColor.Pink;
        gate.startStat = false;
        // One KillAtLeast objective with count 2; after the reload it is read back as an int type
        // plus that count.
        Add("Objectives", 0, 0, 0).AddComponent<Objectives>().objectiveList.Add(Obj(GameControler.ObjectiveType.KillAtLeast, 2));
        PlatformMoveCtr platform = Add(null, 4, 1, 3, 90, Wfc.PlatformContainer).GetComponent<PlatformMoveCtr>();
        platform.PlatformCode = 5;
        platform.currentStat = PlatformMoveCtr.PlatformStat.On;
        platform.positions = new System.Collections.Generic.List<Vector3> { new Vector3(4, 1, 3), new Vector3(4, 1, 5) };
        // Switch code 5 matches the platform's code, so the pair stays linked through export and
        // reload.
        Add(null, 1, 1, 3, 270, Wfc.PlatformSwitchContainer).GetComponent<PlatformSwitchCtr>().switchCode = 5;

        // As in the editor: the hand-built level is shown, the export flag set for one frame.
        Wfc.staticMap.gameObject.SetActive(true);
        // levelToWrite picks the file number that Load(null, 21) later reads.
        Wfc.levelToWrite = 21;
        Wfc.generated = true;
        // One frame is enough for the export to run while generated is set.
        Host.Frames(1);

        Load(null, 21);
        Assert.Equal(CityWFC.MapGenericConstants.staticBlock, Wfc.findCell(new Vector3(4, 0, 2)).gObjType);
        CellData ramp = Wfc.findCell(new Vector3(5, 0, 2));
        Assert.Equal(CityWFC.MapGenericConstants.staticRamp, ramp.gObjType);
        Assert.Equal(90f, ramp.gObj.transform.eulerAngles.y, 0);
        // Assert.Single both checks there is exactly one player and returns it for the position
        // check.
        Assert.Equal(new Vector3(1, 1.53f, 2), Assert.Single(M.players).startPosition);
        EvilGard loaded = Assert.Single(M.gards);
        Assert.Equal((LaserSoldiersColor.Green, true, "r1"), (loaded.soldiersColor, loaded.loopPatrol, loaded.mapPathId));
        Assert.Equal(90f, loaded.transform.eulerAngles.y, 0);
        Assert.Equal(new[] { new Vector3(3, 0.5f, 4), new Vector3(1, 0.5f, 4) }, M.getGuardPathsFromMap("r1"));
        Assert.Equal(new Vector3(4, 1, 2), Spawned<EndGoal>().Single().transform.position);
        Assert.Equal(new Vector3(2, 1, 2), Spawned<DropGoal>().Single().transform.position);
        Transform cam = Spawned<SecurityCamera>().Single().transform;
        // Yaws are rounded before comparing, because Euler angles read back from a rotation carry
        // float error.
        Assert.Equal((new Vector3(1.5f, 3, 0), 45f), (cam.position, System.MathF.Round(cam.eulerAngles.y)));
        var pickups = Spawned<WeaponPickup>();
        // Pickups come back in the order they were added: the knife first, then the rifle.
        Assert.Equal((PickupType.knife, new Vector3(3, 1, 3)), (pickups[0].type, pickups[0].transform.position));
        Assert.Equal(PickupType.riffle, pickups[1].type);
        LaserGateOpener loadedGate = Spawned<LaserGateOpener>().Single();
        Assert.Equal((LaserSoldiersColor.Pink, false), (loadedGate.laserColor, loadedGate.startStat));
        Assert.Equal(180f, loadedGate.transform.eulerAngles.y, 0);
        var objective = Assert.Single(Wfc.mapObjectives);
        Assert.Equal(((int)GameControler.ObjectiveType.KillAtLeast, 2), (objective.type, objective.count));
        PlatformMoveCtr loadedPlatform = Spawned<PlatformMoveCtr>().Single();
        Assert.Equal((5, PlatformMoveCtr.PlatformStat.On, 90f), (loadedPlatform.PlatformCode, loadedPlatform.currentStat, System.MathF.Round(loadedPlatform.transform.eulerAngles.y)));
        Assert.Equal(platform.positions, loadedPlatform.positions);
        PlatformSwitchCtr loadedSwitch = Spawned<PlatformSwitchCtr>().Single();
        Assert.Equal((5, 270f), (loadedSwitch.switchCode, System.MathF.Round(loadedSwitch.transform.eulerAngles.y)));
    }

    [Fact]
    public void Job03_Move_SelectedRunsDrawsNearGuard_OthersStand_WalkingOffALedgeFalls()
    {
        // The number pairs after the two sizes are start cells, as Job19 counts five of them; here
        // there are two, at (1,1) and (3,1).
        MapStruct m = Floor(4, 8, 1, 1, 3, 1);
        Guard(m, 1, 5, 0);
        Load(m);
        Vector3 other = P(1).transform.position;

        Run("Vertical 0.5 130");
        Assert.InRange(P().transform.position.z, 3.4f, 3.8f);
        // The player that is not selected must not move while the other is driven.
        Near(other, P(1).transform.position);
        // Walking within 2 m is not heard; running is: the guard says hold on and turns to the sound.
        Wait(0.5f);
        Assert.Equal(GS.Patrol, G().guardState);
        // Full axis for 5 frames counts as running, which the guard hears.
        Run("Vertical 1 5");
        Assert.True(Until(() => G().guardState == GS.PathingToPlayerBlind, 1.5f));
        Assert.True(G().HoldOn.isPlaying);

        // The second start is at x = 3 on a floor four cells wide, so pushing +x for 30 frames
        // carries the player past the edge: x above 3.5 and y below 0.5 mean it fell.
        Run("click switchToWhitePlayer", "Joystick 1 0 30", "wait 30");
        Assert.True(P(1).transform.position.x > 3.5f);
        Assert.True(P(1).transform.position.y < 0.5f);
    }

    [Fact]
    public void Job04_Crouch_ShrinksController_RefusedUnderABlock()
    {
        MapStruct m = Floor(3, 5, 1, 1);
        // Two blocks at y = 2 over cells z = 2 and 3 make the low ceiling the crouching player
        // slips under.
        m.staticBLocks.Add(I(1, 2, 2));
        m.staticBLocks.Add(I(1, 2, 3));
        CharacterController ct = null;
        // A controller centred above the pivot, so the crouched centre shows which axis it comes from.
        Load(m, beforeStart: () => { ct = P().GetComponent<CharacterController>(); ct.center = new Vector3(0, 0.9f, 0); });
        inputPlayer input = P().input;

        Run("B", "wait 5");
        Assert.True(input.isCrouched);
        Assert.Equal(0.76f, ct.height);
        // With the standing centre at 0.9, the crouched centre of 0.3 and height of 0.76 are
        // checked; standing again must restore exactly 2 and 0.9.
        Near(new Vector3(0, 0.3f, 0), ct.center, 0.001f);
        Assert.Equal(-0.5f, input.PlayerSkin.localPosition.y);

        // Sneak in under the low block: standing up is refused there.
        Run("Vertical 1 90");
        Assert.InRange(P().transform.position.z, 2.1f, 2.3f); // 1.5 s at sneakSpeed
        // Crouch toggles; under the block the toggle is refused and the player stays crouched.
        Run("Crouch", "wait 2");
        Assert.True(input.isCrouched);

        // Backing out for the same 90 frames leaves the ceiling, so this toggle does stand the
        // player up.
        Run("Vertical -1 90", "Crouch", "wait 2");
        Assert.False(input.isCrouched);
        Assert.Equal(2f, ct.height);
        Near(new Vector3(0, 0.9f, 0), ct.center, 0.001f);
    }

    [Fact]
    public void Job05_Weapons_PickedUpAndCycled()
    {
        MapStruct m = Floor(3, 5, 1, 1);
        // Two rifles share one cell. Job06 leaves 2 rounds after one rifle and one shot, so the 6
        // checked later fits two rifles of 3 rounds each.
        m.weaponsPickup.Add(I(1, 1, 2, (int)PickupType.riffle));
        m.weaponsPickup.Add(I(1, 1, 2, (int)PickupType.riffle));
        m.weaponsPickup.Add(I(1, 1, 3, (int)PickupType.grenade));
        Load(m);
        var pickups = Spawned<WeaponPickup>();

        Run("Vertical 0.5 110");
        Assert.All(pickups, p => Assert.False(p.gameObject.activeSelf));
        Assert.True(C.pickupSound.isPlaying);
        // Picking up does not equip: the weapon stays None until Next cycles it.
        Assert.Equal(Player.WeaponType.None, P().currentWeapon);

        Run("Next");
        Assert.Equal(Player.WeaponType.Rifle, P().currentWeapon);
        Assert.Equal(6, P().CurrentWeaponBulletCount());
        Run("Next");
        Assert.Equal(Player.WeaponType.SmokeGrenad, P().currentWeapon);
        // The weapon button cycles the same way as Next: after the smoke grenade it wraps back to
        // None.
        Run("click OnNextWeopenClicked");
        Assert.Equal(Player.WeaponType.None, P().currentWeapon);
    }

    [Fact]
    public void Job06_Attack_RifleKillsSpendsARoundAlertsGuardsInRange_BodySinksFlat()
    {
        MapStruct m = Floor(4, 8, 1, 1);
        m.weaponsPickup.Add(I(1, 1, 1, (int)PickupType.riffle));
        Guard(m, 1, 5, 0);
        Guard(m, 3, 6, 0);
        Load(m);

        // Next and Shoot in one call, with no movement, so the shot goes at the guard straight
        // ahead at (1,5).
        Run("Next", "Shoot");
        Assert.Equal(GS.Dead, G(0).guardState);
        Assert.Equal(1, C.guardsKilled);
        Assert.Equal(2, P().CurrentWeaponBulletCount());
        Assert.True(P().input.rifleOneShot.isPlaying);
        // The second guard, at (3,6), must hear the shot and go blind-pathing within 1.5 s.
        Assert.True(Until(() => G(1).guardState == GS.PathingToPlayerBlind, 1.5f));

        Wait(1.5f);
        SunkFlat(G(0));
    }

    [Fact]
    public void Job07_SmokeGrenade_HidesThePlayerInsideUntilItClears()
    {
        MapStruct m = Floor(3, 12, 1, 1);
        m.weaponsPickup.Add(I(1, 1, 1, (int)PickupType.grenade));
        Guard(m, 1, 10, 180);
        // A camera aimed at where the smoke lands.
        m.cameras.Add(F(1, 3, 5.5f, 180));
        Load(m);

        // After 50 frames the smoke has landed about 2 units in +z ahead of the player.
        Run("Next", "Shoot", "wait 50");
        grenad smoke = Assert.Single(C.activeGrenads);
        Near(P().transform.position + new Vector3(0, 0, 2), smoke.transform.position);

        // Into the smoke, within the facing guard's sight.
        Run("Vertical 1 30", "wait 30");
        Assert.True(P().isHiddenInSmoke());
        // The guard at z = 10 faces the player at yaw 180, yet its count of seeing the player
        // stays 0 and no alarm is raised.
        Assert.Equal(0, G().canSeePlayetCount);
        Assert.False(C.alert);

        // Once the smoke clears, the same guard or camera sees the player and raises the alarm
        // within half a second.
        Assert.True(Until(() => C.activeGrenads.Count == 0, 10f));
        Assert.False(P().isHiddenInSmoke());
        Assert.True(Until(() => C.alert, 0.5f));
    }

    [Fact]
    public void Job08_GunPointOrders_TurnStopWalk_ThenInspectAfter5s()
    {
        MapStruct m = Floor(4, 6, 1, 1);
        // Guard only 1.3 units ahead of the start at z = 1, close enough for the gun-point panel
        // to open at load.
        Guard(m, 1, 2.3f, 0);
        Load(m);
        Assert.Equal(G(), P().input.gunPointGuard);
        Assert.True(Panel(C.btnGuardStop));

        Run("click btnRightClicked", "wait 40");
        Assert.Equal("Oki", G().chatbubble3D.GetComponent<Chatbubble3D>().text.text);
        Run("wait 30");
        Assert.True(G().OkiAudio.isPlaying);
        // Each turn order turns the guard by 45 degrees: right takes yaw 0 to 45, and two lefts
        // take it through 0 to 315.
        Assert.Equal(45f, G().transform.eulerAngles.y, 1);
        Run("click btnLeftClicked", "wait 70", "click btnLeftClicked", "wait 70");
        Assert.Equal(315f, G().transform.eulerAngles.y, 1);

        Run("click btnStopClicked", "wait 70");
        Assert.True(P().input.StopAudio.isPlaying);
        Assert.Equal(GS.HoldedGunPointStop, G().guardState);
        Assert.Equal(GuardCommandTaskType.Stop, G().LastGuardCommandTaskType);

        Vector3 before = G().transform.position;
        Run("click btnStopClicked", "wait 120");
        Assert.True(P().input.GoAudio.isPlaying);
        Assert.True(G().IGoAudio.isPlaying);
        Vector3 walked = G().transform.position - before;
        // At yaw 315 the forward vector is about (-0.71, 0, 0.71), so a walk order must move the
        // guard in -x and +z.
        Assert.True(walked.x < -0.3f && walked.z > 0.3f, $"walked {walked}");

        // Left alone after its last order, the guard goes to inspect where it was commanded.
        Assert.True(Until(() => G().guardState == GS.PathingToPlayerBlind, 9f));
    }

    [Fact]
    public void Job09_CallGuards_GuardComesInspectsAndReturnsToPatrol()
    {
        MapStruct m = Floor(5, 10, 1, 2);
        m.weaponsPickup.Add(I(1, 1, 2, (int)PickupType.grenade));
        Guard(m, 1, 6, 0);
        Load(m);
        Vector3 post = G().transform.position;

        // Throw smoke to the side and call from beside it, then hide in it.
        Run("Next", "Horizontal 1 2", "Shoot", "wait 45", "CallGuards", "Horizontal 1 33");
        Assert.True(P().isHiddenInSmoke());
        Assert.True(Until(() => G().HoldOn.isPlaying, 1f));
        var seen = new System.Collections.Generic.HashSet<GS>();
        var yaws = new System.Collections.Generic.HashSet<int>();
        bool turned = false;
        // Samples each frame: every state the guard passes through, its whole-degree yaw while
        // inspecting, and whether it faced -z, back towards the player, while blind-pathing. The
        // Until result is ignored; the asserts below judge the run.
        Until(() =>
        {
            seen.Add(G().guardState);
            // forward.z below -0.5 means facing within 60 degrees of -z, towards the caller at z
            // of about 2 from the guard's post at z = 6.
            turned |= G().guardState == GS.PathingToPlayerBlind && G().transform.forward.z < -0.5f;
            if (G().guardState == GS.InspectLocation) yaws.Add((int)G().transform.eulerAngles.y);
            return seen.Contains(GS.PathingBackToPatrol) && G().guardState == GS.Patrol;
        }, 12f);
        // It turned to the call and looked around at the spot.
        Assert.True(turned);
        Assert.True(yaws.Count > 2);
        // xUnit takes the superset first, so this checks that all four listed states appear among
        // those seen.
        Assert.Subset(seen, new System.Collections.Generic.HashSet<GS> { GS.PathingToPlayerBlind, GS.InspectLocation, GS.PathingBackToPatrol, GS.Patrol });
        Assert.Equal(GS.Patrol, G().guardState);
        Near(post, G().transform.position, 0.5f);
        // The call and the inspection never raised the alarm.
        Assert.False(C.alertedOnce);
    }

    [Fact]
    public void Job10_Bodies_PickUpCarryAndDropInTheGoal()
    {
        MapStruct m = Floor(3, 10, 1, 1);
        m.weaponsPickup.Add(I(1, 1, 1, (int)PickupType.riffle));
        Guard(m, 1, 4, 0);
        m.dropBodyGoal.Add(I(1, 1, 7));
        Load(m);
        // Shoots the guard at z = 4, waits 2 s, then walks at half axis up to the body so the
        // pickup panel appears.
        Run("Next", "Shoot", "wait 120", "Vertical 0.5 130");
        Assert.True(C.pickupBody.activeSelf);
        Assert.Equal("Pickup", C.pickupBodyText.text);

        Run("click onPlayerPickupDrop", "wait 2");
        Assert.Equal(inputPlayer.PlayerState.PickingUpBody, P().input.state);
        Assert.Equal("Drop", C.pickupBodyText.text);
        Assert.True(Until(() => P().input.state == inputPlayer.PlayerState.Carry, 3.5f));
        Assert.True(G().carried);
        Run("Crouch");
        // Crouch is refused while carrying.
        Assert.False(P().input.isCrouched);

        // Axis set directly, held 20 frames to check the carry-walk flag and that the body follows
        // its carry anchor, then zeroed so later Run input starts from rest.
        Input.SetAxis("Vertical", 1);
        Host.Frames(20);
        Assert.True(P().GetComponent<charactareAnimController>().animator.GetBool("CarryWalk"));
        Near(P().input.pickupBodyLocation.position, G().transform.position);
        Input.SetAxis("Vertical", 0);

        // Dropped on the way it stays; taken up again, it goes into the goal.
        Run("click onPlayerPickupDrop");
        Assert.True(Until(() => P().input.state == inputPlayer.PlayerState.Normal, 3.5f));
        Assert.False(G().carried);
        // A body dropped outside the goal stays visible and no longer carried.
        Assert.True(G().bodyToVanish.activeSelf);
        Run("click onPlayerPickupDrop");
        Assert.True(Until(() => P().input.state == inputPlayer.PlayerState.Carry, 3.5f));
        // Carrying forward into the drop goal at z = 7 hides the body, counts it once and returns
        // the player to Normal.
        Run("Vertical 1 40");
        Assert.False(G().bodyToVanish.activeSelf);
        Assert.Equal(1, C.bodyAddedToGoal);
        Assert.Equal(inputPlayer.PlayerState.Normal, P().input.state);
    }

    [Fact]
    public void Job11_Climb_OntoAOneBlockStep()
    {
        // The second player faces a wall two blocks high.
        MapStruct m = Floor(3, 4, 1, 1, 0, 1);
        // One block ahead of the first player at (1,1), and a two-block column ahead of the second
        // at (0,1).
        m.staticBLocks.Add(I(1, 1, 2));
        m.staticBLocks.Add(I(0, 1, 2));
        m.staticBLocks.Add(I(0, 2, 2));
        Load(m);
        Assert.False(P(1).canClimb());
        Assert.True(P().canClimb());
        Assert.True(Panel(C.btnClimb));

        Run("click onBtnClimbClicked", "wait 80");
        Assert.False(P().input.isClimbing);
        // After the climb animation the player is off the climb state, standing higher at about y
        // 2.5 and past z 1.2.
        Assert.Equal(2.5f, P().transform.position.y, 1);
        Assert.True(P().transform.position.z > 1.2f);
        Assert.False(P().canClimb());
    }

    [Fact]
    public void Job12_LaserGate_StartStateColourLamp_CloseButton_TouchRaisesAlarm()
    {
        MapStruct m = Floor(4, 6, 2, 0, 0, 3);
        // With the last value 0, the gate starts with its middle beam cut to 0.05; Job17 passes 1
        // for a gate that blocks.
        m.laserWalls.Add(I(2, 1, 1, 0, (int)LaserSoldiersColor.Green, 0));
        Load(m);
        LaserGateOpener gate = Spawned<LaserGateOpener>().Single();
        LaserCloser lamp = gate.gateCloser;
        Color lampColor() => lamp.targetRenderer.material.GetColor("_BaseColor");

        Assert.Equal(0.05f, gate.middle.MaxLength);
        // Green beam colour is (90/255, 1, 90/255).
        Assert.Equal(new Color(90f / 255f, 1f, 90f / 255f), gate.lineRendererUp.startColor);
        Wait(0.3f);
        Assert.True(lamp.isOn && lampColor().g > lampColor().r);
        // Two lamp colours 0.25 s apart must differ, which shows the lamp blinks.
        Color blink = lampColor();
        Wait(0.25f);
        Assert.NotEqual(blink, lampColor());
        Assert.True(Panel(C.btnLaserClose));

        Run("click btnLaserCloseClicked", "wait 20");
        // Closing stretches the middle beam to maxRange and turns the lamp red without raising the
        // alarm.
        Assert.Equal(gate.maxRange, gate.middle.MaxLength);
        Assert.True(!lamp.isOn && lampColor().r > lampColor().g);
        Assert.False(C.alert);

        // The second player, starting at (0,3), moves +x for 30 frames into the closed beam, which
        // raises the alarm.
        Run("click switchToWhitePlayer", "Horizontal 1 30");
        Assert.True(C.alert);
    }

    [Fact]
    public void Job13_GuardPatrol_WalksToItsPointAndWaits()
    {
        MapStruct m = Floor(3, 6);
        Remote(m);
        // A one-point route to (1,0.5,4) from the guard's post at (1,1).
        Guard(m, 1, 1, 0, route: "r", routeXyz: new[] { 1, 0.5f, 4 });
        Load(m);
        Vector3 start = G().transform.position;

        // The guard stands at its post for the first 1.5 s, reaches the point within 3 s and waits
        // there another 1.5 s. After that it heads back in -z, staying at y 0.5.
        Wait(1.5f);
        Near(start, G().transform.position);
        Assert.True(Until(() => (G().transform.position - new Vector3(1, 0.5f, 4)).magnitude <= 0.3f, 3f));
        Assert.Equal(1, G().currentIndex);
        Vector3 arrived = G().transform.position;
        Wait(1.5f);
        Near(arrived, G().transform.position);
        Wait(1.5f);
        Assert.True(G().transform.position.z < arrived.z - 0.5f);
        Assert.Equal(0.5f, G().transform.position.y, 2);
    }

    [Fact]
    public void Job14_GuardSight_AlarmAfter10Frames_CallsNearGuards_ShootsAfter1s()
    {
        MapStruct m = Floor(4, 8, 1, 1);
        Guard(m, 1, 6, 180);
        Guard(m, 3, 7, 0);
        // settle 0 starts counting at the first frame after load: 9 frames of sight raise no
        // alarm, and the 10th does.
        Load(m, settle: 0);

        Host.Frames(9);
        Assert.False(C.alert);
        Host.Frames(1);
        Assert.True(C.alert);
        Assert.Equal(GS.Combat, G(0).guardState);
        Assert.Equal(P(), G(0).chassingPlayer);
        // The second guard, at (3,7), is called and says hold on within a second.
        Assert.True(Until(() => G(1).HoldOn.isPlaying, 1f));

        // Shooting follows within 1.2 s, and the guard then paths back to patrol.
        Assert.True(Until(() => P().isDead, 1.2f));
        Assert.True(G(0).rifleOneShot.isPlaying);
        Assert.Equal(GS.PathingBackToPatrol, G(0).guardState);
        Run("wait 2");
        Assert.True(C.missionFailed.activeSelf);
        Assert.True(C.retryDialog.activeSelf);
    }

    [Fact]
    public void Job15_KnockedOutGuard_CountsDownAndWakesAfter26s()
    {
        MapStruct m = Floor(3, 4, 1, 1);
        Guard(m, 1, 1.8f, 0);
        Load(m);

        // No weapon is picked up, so Shoot puts the guard to sleep instead of killing it.
        Run("Shoot");
        float hit = Time.fixedTime;
        Assert.Equal(GS.Sleep, G().guardState);
        Wait(5f);
        Assert.Equal("", G().bubbleCurrentText);
        Wait(1.5f);
        // At 6.5 s after the hit the bubble shows 19, which is 26 minus 6.5 with the half second
        // dropped; the wake must land within 0.1 s of 26.
        Assert.Equal("ZzZz 19", G().chatbubble3D.GetComponent<Chatbubble3D>().text.text);
        Assert.True(Until(() => G().guardState == GS.Patrol, 19.5f));
        Assert.InRange(Time.fixedTime - hit, 25.9f, 26.1f);
        Assert.Equal("", G().bubbleCurrentText);
    }

    [Fact]
    public void Job16_SecurityCamera_SeesPlayer_CallsGuards_DrawsRedMarks()
    {
        MapStruct m = Floor(3, 6, 1, 2);
        // The camera sits at (1,3,0) at yaw 0, looking along +z over the player's start at (1,2).
        m.cameras.Add(F(1, 3, 0, 0));
        Guard(m, 1, 5, 0);
        Load(m, settle: 2);
        SecurityCamera cam = Spawned<SecurityCamera>().Single();

        Assert.True(C.alert);
        // One line object per ray under RayLines.
        Assert.Equal(cam.rayCount, cam.transform.Find("RayLines").childCount);
        var marks = cam.markPrefabs.Where(mk => mk.activeSelf).ToList();
        // Some marks but not every one are active, so only rays that hit something are marked.
        Assert.InRange(marks.Count, 1, cam.rayCount - 1);
        Assert.All(cam.markPrefabRenders, r => Assert.Equal(Color.red, r.color));
        Assert.True(Until(() => G().guardState == GS.PathingToPlayerBlind, 1.5f));
    }

    [Fact]
    public void Job17_Alarm_CountdownMusicOverlay_RestartedThenCleared()
    {
        MapStruct m = Floor(4, 6, 0, 3);
        m.laserWalls.Add(I(2, 1, 1, 0, (int)LaserSoldiersColor.Blue, 1));
        Load(m);
        Assert.True(C.mainTheme.isPlaying);
        // Parsed with the invariant culture, so a '.' decimal point in the countdown text reads
        // the same on any machine.
        float Left() => float.Parse(C.alertText.text, System.Globalization.CultureInfo.InvariantCulture);

        // The player brushes a beam and steps back.
        Run("Horizontal 1 30", "Horizontal -1 15");
        Assert.True(C.alert);
        Wait(1f);
        // One second into a 30 s countdown leaves about 29.
        Assert.InRange(Left(), 28.5f, 29.5f);
        Assert.True(C.alertTheme1.isPlaying);
        Assert.False(C.mainTheme.isPlaying);
        Assert.Equal(241f / 255f, C.BlinkScreen.color.r, 3);
        float pulse = C.BlinkScreen.color.a;
        Wait(0.5f);
        Assert.True(C.BlinkScreen.color.a > 0f && C.BlinkScreen.color.a != pulse);

        // Touching the beam again 9 s in puts the countdown back to between 29.5 and 30.
        Wait(8f);
        Run("Horizontal 1 15");
        Assert.InRange(Left(), 29.5f, 30f);
        Run("Horizontal -1 15");
        // 29 s after that restart the alarm still runs, and 1.5 s later it has ended: 29 < 30 <
        // 30.5.
        Wait(29f);
        Assert.True(C.alert);
        Wait(1.5f);
        Assert.False(C.alert);
        Assert.Equal("", C.alertText.text);
        Assert.False(C.alertTheme1.isPlaying);
        Assert.True(C.mainTheme.isPlaying);
        Assert.Equal(0f, C.BlinkScreen.color.a);
    }

    [Fact]
    public void Job18_PlatformSwitch_ShowsNumberAndDrivesEveryPlatformWithItsCode()
    {
        MapStruct m = Floor(6, 5, 1, 1);
        // Switch with code 3. The platforms at x = 3 and 4 carry code 3; the one at x = 5 carries
        // code 4 and so must not move.
        m.platformsCtr.Add(I(1, 1, 1, 0, 3));
        foreach (int[] p in new[] { new[] { 3, 3 }, new[] { 4, 3 }, new[] { 5, 4 } })
        {
            m.platforms.Add(I(p[0], 1, 0, 0, p[1], (int)PlatformMoveCtr.PlatformStat.Off));
            // Each path runs (x,1,0) to (x,1,1) to (x+1,1,1), two segments of one unit each.
            m.mapPlatformPaths.Add(Path("", p[0], 1, 0, p[0], 1, 1, p[0] + 1, 1, 1));
        }
        Load(m);
        var platforms = Spawned<PlatformMoveCtr>();
        Assert.True(Panel(C.btnSwitchEnd));
        Assert.Equal("Platform: 3", C.platformNumber.text);
        // The button shown follows the platforms' state: Off at load, End once they reach the end.
        Assert.True(Shown(C.btnSwitchOff) && !Shown(C.btnSwitchEnd));

        // The platforms pass through the middle point of their paths.
        Run("click onbtnSwitchEnd", "wait 59");
        // 59 frames put the first platform on the middle point and 90 more at the end, about one
        // unit per second.
        Near(new Vector3(3, 1, 1), platforms[0].transform.position);
        Run("wait 90");
        Assert.True(Shown(C.btnSwitchEnd) && !Shown(C.btnSwitchOff));
        Near(new Vector3(4, 1, 1), platforms[0].transform.position);
        Near(new Vector3(5, 1, 1), platforms[1].transform.position);
        Near(new Vector3(5, 1, 0), platforms[2].transform.position);
        Assert.Equal(PlatformMoveCtr.PlatformStat.Off, platforms[2].currentStat);

        // On shuttles back from the end; Off stops where it is; ToStart goes back along the
        // points and stays.
        Run("click onbtnSwitchOn", "wait 29");
        Assert.True(Shown(C.btnSwitchOn));
        // On from the end shuttles back: 29 frames cover half a unit, from x 4 to 3.5.
        Near(new Vector3(3.5f, 1, 1), platforms[0].transform.position);
        Run("click onbtnSwitchOff", "wait 59");
        // The second platform was also at (4.5,1,1) when Off was pressed and stays there 59 frames
        // later.
        Near(new Vector3(4.5f, 1, 1), platforms[1].transform.position);
        Run("click onbtnSwitchStart", "wait 59");
        Assert.True(Shown(C.btnSwitchStart));
        // Start goes back along the points: half a unit to (4,1,1), then half a unit more towards
        // (4,1,0) within 59 frames. After 60 frames more it rests on the first point.
        Near(new Vector3(4, 1, 0.5f), platforms[1].transform.position, 0.1f);
        Run("wait 60");
        Near(new Vector3(4, 1, 0), platforms[1].transform.position);
        // Turned back midway, a platform heads at once for the point it came from.
        Run("click onbtnSwitchEnd", "wait 29", "click onbtnSwitchStart", "wait 29");
        // 29 frames towards the end take the platform about half a unit along; after Start, 29
        // frames bring it back to (4,1,0).
        Near(new Vector3(4, 1, 0), platforms[1].transform.position, 0.1f);
    }

    [Fact]
    public void Job19_SquadHud_ButtonsPerMember_SelectionAndPassiveToggle()
    {
        // Five start cells: the squad holds four.
        Load(Floor(3, 3, 0, 0, 1, 1, 2, 2, 0, 2, 2, 0));
        Assert.Equal(4, M.players.Count);
        Assert.True(C.BlackPlayerBtn.activeSelf && C.WhitePlayerBtn.activeSelf && C.BluePlayerBtn.activeSelf && C.YellowPlayerBtn.activeSelf);
        Assert.Equal("Code-Black", C.playerNameText.text);
        // Index 1 is the White button; its action label starts as Passive with a green border.
        Label(1, out var label, out var border);
        Assert.Equal("Passive", label.text);
        Assert.Equal(Color.green, border.color);

        Run("click switchToWhitePlayer", "click toggleWhitePlayerPassive", "wait 5");
        // Switching selects the second player, shows its portrait and name, and the toggle turns
        // its label to Agressive with a red border.
        Assert.Equal(P(1), M.currentPlayer());
        Assert.True(C.WhitePlayerImage.activeSelf);
        Assert.False(C.BlackPlayerImage.activeSelf);
        Assert.Equal("Code-White", C.playerNameText.text);
        Assert.Equal("Agressive", label.text);
        Assert.Equal(Color.red, border.color);

        Run("click switchToYellowPlayer", "wait 5");
        Assert.Equal("Code-Yellow", C.playerNameText.text);
    }

    static void Label(int i, out TMPro.TextMeshProUGUI label, out UnityEngine.UI.Image border)
    {
        // Buttons indexed in Black, White, Blue, Yellow order. Transform.Find returns null for a
        // missing path, so a changed hierarchy fails here with a null reference.
        Transform action = new[] { C.BlackPlayerBtn, C.WhitePlayerBtn, C.BluePlayerBtn, C.YellowPlayerBtn }[i].transform.Find("Action/btn/Action");
        label = action.Find("Label_Passive").GetComponent<TMPro.TextMeshProUGUI>();
        border = action.Find("border_Passive").GetComponent<UnityEngine.UI.Image>();
    }

    [Fact]
    public void Job20_MissionCompleted_WhenALivingPlayerReachesTheGoal()
    {
        MapStruct m = Floor(3, 5, 1, 1);
        // Goal at (1,1,3), two cells ahead of the start at (1,1); 40 frames at full axis reach it.
        m.endGoal.Add(I(1, 1, 3));
        m.objectives.Add(Obj(GameControler.ObjectiveType.ReachTheGoal));
        m.objectives.Add(Obj(GameControler.ObjectiveType.AtLeastPlayerSurvive));
        Load(m);
        Assert.False(C.win);

        Run("Vertical 1 40");
        Assert.True(C.win);
        Assert.True(C.missionCompleted.activeSelf && C.retryDialog.activeSelf);
        Assert.False(C.missionFailed.activeSelf);
        Assert.True(M.levelDone);
        // After the win the level counts as done and the game as no longer started.
        Assert.False(M.gameStarted());
    }

    [Fact]
    public void Job21_Retry_RestoresTheLevelAndGuardsPatrolAgain_ExitClearsTheManager()
    {
        MapStruct m = Floor(3, 8, 1, 1);
        m.weaponsPickup.Add(I(1, 1, 2, (int)PickupType.riffle));
        Guard(m, 1, 5, 0, route: "r", routeXyz: new[] { 1, 0.5f, 7 });
        Load(m);
        GameObject pickup = Spawned<WeaponPickup>().Single().gameObject;
        Vector3 guardStart = G().transform.position;

        // Walks onto the rifle at z = 2, equips it, shoots the guard and waits 1.5 s.
        Run("Vertical 0.5 60", "Next", "Shoot", "wait 90");
        Assert.Equal(GS.Dead, G().guardState);
        Assert.False(pickup.activeSelf);
        // The player dies carrying the body.
        Run("Vertical 0.5 130", "click onPlayerPickupDrop");
        Assert.True(Until(() => P().input.state == inputPlayer.PlayerState.Carry, 3.5f));

        // The alarm and the hit are forced directly, so the death does not depend on guard timing.
        C.setAlert();
        P().recieveBullet();
        Run("wait 1");
        Assert.True(C.retryDialog.activeSelf);
        // Next after the retry must still give None, which shows the picked-up rifle was cleared.
        Run("click OnRetryClicked", "wait 2", "Next");
        Assert.False(C.alertedOnce || C.retryDialog.activeSelf || P().isDead);
        Near(P().startPosition, P().transform.position, 0.1f);
        Assert.Equal(Player.WeaponType.None, P().currentWeapon);
        Assert.True(pickup.activeSelf);
        Assert.Equal(0, C.guardsKilled);
        Near(guardStart, G().transform.position, 0.1f);
        Assert.True(G().bodyToVanish.activeSelf);
        // Guards patrol again after a retry, as at the start.
        Assert.Equal(GS.Patrol, G().guardState);
        // Three seconds after the retry the guard has moved more than half a unit in +z along its
        // route towards z = 7.
        Wait(3f);
        Assert.True(G().transform.position.z > guardStart.z + 0.5f);

        Run("click OnExitClicked", "wait 1");
        Assert.Empty(M.players);
        Assert.Empty(M.gards);
        Assert.Equal(-1, M.currentPlayerIndex);
        Assert.Null(M.mapMakerWFC);
        // Exit must leave no game controller or player object alive in the scene.
        Assert.DoesNotContain(GameObject.AllLive, o => o.GetComponent<GameControler>() || o.GetComponent<Player>());
    }

    [Fact]
    public void Job22_TutorialPanel_ShownForItsLevelUntilClosed()
    {
        Load(null, 1);
        Transform panels = C.tutorialLevelTopLevel;
        // Level 1 shows the tutorial panel at child index 1 and keeps child 0 hidden.
        Assert.True(panels.GetChild(1).gameObject.activeSelf);
        Assert.False(panels.GetChild(0).gameObject.activeSelf);
        Run("click onCloseTutorial", "wait 1");
        Assert.False(panels.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void Job23_Animations_FollowPlayerAndGuardState()
    {
        MapStruct m = Floor(4, 6, 1, 1);
        Guard(m, 3, 1, 0, route: "r", routeXyz: new[] { 3, 0.5f, 5 });
        Load(m);
        Animator player = P().GetComponent<charactareAnimController>().animator;
        Animator guard = G().animator;
        Assert.False(player.GetBool("Run") || player.GetBool("Walk") || guard.GetBool("Walk"));

        // Waits past the guard's 1.5 s stand at its post (see Job13), so it is walking when the
        // flags are read.
        Wait(2.2f);
        Input.SetAxis("Vertical", 1);
        Wait(0.3f);
        Assert.True(player.GetBool("Run"));
        Assert.True(guard.GetBool("Walk"));
        Input.SetAxis("Vertical", 0);
        // Crouching swaps the Run flag for Sneak.
        Run("Crouch", "wait 2");
        Assert.False(player.GetBool("Run"));
        Assert.True(player.GetBool("Sneak"));

        // The intro's forced animation stays on through a crouch toggle.
        P().GetComponent<charactareAnimController>().forceAnimationForIntro = true;
        Run("Crouch", "wait 2");
        Assert.False(P().input.isCrouched);
        Assert.True(player.GetBool("Sneak"));
    }

    [Fact]
    public void Job24_FollowCamera_FollowsTheSelectedPlayer_Level7FacesLeft()
    {
        Load(Floor(3, 6, 0, 0, 2, 5));
        Transform cam = M.camera_follow.transform;
        Near(P(0).transform.position + M.camera_follow.offset, cam.position);
        // The camera both keeps its offset and looks at the selected player to within a degree.
        Assert.True(Vector3.Angle(P(0).transform.position - cam.position, cam.forward) < 1f);
        Run("click switchToWhitePlayer", "wait 1");
        Near(P(1).transform.position + M.camera_follow.offset, cam.position);

        // The level scene of level 7, outside training: no tutorial, the camera faces left and the
        // stick turns with it.
        Host.BuildLevel(7);
        Assert.True(Until(() => M.gameStarted(), 0.2f));
        Assert.Equal(CameraDirectionType.left, M.camera_follow.cameraDirection);
        Run("wait 5");
        // Shown is passed as the predicate, so no tutorial panel may be visible.
        Assert.DoesNotContain(C.tutorialLevelTopLevel.Cast<Transform>(), Shown);
        // For a left-facing camera the offset is (6,8,0): the camera sits on +x of the player and
        // looks towards -x.
        Near(P().transform.position + new Vector3(6, 8, 0), M.camera_follow.transform.position);
        Vector3 start = P().transform.position;
        // Forward input turns with the camera: the player moves in -x and z stays the same to two
        // decimals.
        Run("Vertical 1 10");
        Assert.True(P().transform.position.x < start.x - 0.3f);
        Assert.Equal(start.z, P().transform.position.z, 2);
    }
}
