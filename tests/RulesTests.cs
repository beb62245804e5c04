/*
 * Checks the game rules one at a time. Each test writes a small level with the S helpers, loads it
 * through the host, drives it with input and button commands, and asserts on the manager, the
 * controller, players, guards and gates. Load writes the level as training level 20 unless told
 * otherwise and steps frames until the game has started, so every test builds its map, loads it,
 * then acts. Wait and Until count 60 frames per second, and the timing assertions rest on that.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static S;
using GS = EvilGard.GuardState;
using OT = GameControler.ObjectiveType;

/// <summary>
/// The rules, branches and error paths the jobs rest on.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// The i-th spawned laser gate in the loader's kept-object order, looked up again on every
    /// call.
    /// </summary>
    static LaserGateOpener Gate(int i) => Spawned<LaserGateOpener>()[i];

    [Fact]
    public void Objectives_EachTypeHoldsOnlyWhenItsCountIsMet()
    {
        // A 2 by 1 floor with players on cells (0, 0) and (1, 0).
        Load(Floor(2, 1, 0, 0, 1, 0));
        bool Holds(OT type, int count, int inGoal)
        {
            // Replaces the map's objectives with the single one under test, then asks the
            // controller whether it holds with inGoal players in the goal.
            Wfc.mapObjectives = new List<Objective> { Obj(type, count) };
            return C.mapOjectiveResults(inGoal);
        }
        // Before any alert, kill or body: reaching the goal holds even with none in. No-detection
        // and no-kill hold, while a kill count of 1 fails. Survival needs inGoal to reach the
        // count, so 1 of 2 fails and 2 of 2 holds. A body count of 1 fails.
        Assert.True(Holds(OT.ReachTheGoal, 1, 0));
        Assert.True(Holds(OT.NoDetection, 1, 1));
        Assert.True(Holds(OT.NoKill, 1, 1));
        Assert.False(Holds(OT.KillAtLeast, 1, 1));
        Assert.False(Holds(OT.AtLeastPlayerSurvive, 2, 1));
        Assert.True(Holds(OT.AtLeastPlayerSurvive, 2, 2));
        Assert.False(Holds(OT.AtLeastBodyDroped, 1, 1));

        // One alert, one kill and one body dropped flip every count-based result above.
        C.setAlert();
        C.guardsKilled = 1;
        C.addBodyToGoal();
        Host.Frames(1);
        Assert.True(C.alertedOnce);
        Assert.False(Holds(OT.NoDetection, 1, 1));
        Assert.False(Holds(OT.NoKill, 1, 1));
        Assert.True(Holds(OT.KillAtLeast, 1, 1));
        // Two kills are asked for and only one happened.
        Assert.False(Holds(OT.KillAtLeast, 2, 1));
        Assert.True(Holds(OT.AtLeastBodyDroped, 1, 1));

        // Win needs a living player in the goal; one player entered twice counts once.
        Wfc.mapObjectives = new List<Objective> { Obj(OT.AtLeastPlayerSurvive, 2) };
        // Two survivors are required and nobody is in the goal yet.
        Assert.False(C.playersReachedGoal());
        M.addPalyerToGoal(P());
        // The same player added twice still counts as one, below the two required.
        M.addPalyerToGoal(P());
        Assert.False(C.playersReachedGoal());
        Wfc.mapObjectives.Clear();
        // With no objectives left, the one living player in the goal is enough.
        Assert.True(C.playersReachedGoal());
        P().isDead = true;
        Assert.False(C.playersReachedGoal());

        // The mission fails only once every member is dead.
        Host.Frames(1);
        // Player 0 is dead but player 1 lives, so the failure panel stays hidden.
        Assert.False(C.missionFailed.activeSelf);
        P(1).isDead = true;
        Host.Frames(1);
        Assert.True(C.missionFailed.activeSelf);
    }

    [Fact]
    public void Weapons_NoRoundsCantBeUsedOrSelected_HandsAndKnifeNeverRunOut()
    {
        // A 3 by 3 floor with the player on cell (1, 1).
        MapStruct m = Floor(3, 3, 1, 1);
        m.weaponsPickup.Add(I(1, 1, 1, (int)PickupType.riffle));
        m.weaponsPickup.Add(I(1, 1, 1, (int)PickupType.knife));
        Load(m);
        inputPlayer input = P().input;

        // After one shot the first weapon reports 1 round left.
        Run("Shoot", "wait 30");
        Assert.Equal(1, P().CurrentWeaponBulletCount());
        // Next selects the knife, which still reports 3 after a shot.
        Run("Next", "Shoot", "wait 120");
        Assert.Equal(Player.WeaponType.Knife, P().currentWeapon);
        Assert.Equal(3, P().CurrentWeaponBulletCount());

        Run("Next");
        // Three shots empty the weapon that comes next.
        for (int i = 0; i < 3; i++) Run("Shoot", "wait 50");
        Assert.Equal(0, P().CurrentWeaponBulletCount());
        // The shot sound is stopped first, so isPlaying after the empty Shoot shows whether firing
        // started it again.
        input.rifleOneShot.Stop();
        Run("Shoot");
        Assert.Equal(inputPlayer.PlayerState.Normal, input.state);
        Assert.False(input.rifleOneShot.isPlaying);

        // From the emptied weapon Next goes to None, and two more presses land on None again.
        Run("Next");
        Assert.Equal(Player.WeaponType.None, P().currentWeapon);
        Run("Next", "Next");
        Assert.Equal(Player.WeaponType.None, P().currentWeapon);
    }

    [Fact]
    public void Melee_OnlyFromBehind_KnifeKills_SleepGunSleeps60s()
    {
        // A 6 by 4 floor with players on cells (1, 1), (3, 1) and (5, 1), each with a guard just
        // ahead in z.
        MapStruct m = Floor(6, 4, 1, 1, 3, 1, 5, 1);
        m.weaponsPickup.Add(I(1, 1, 1, (int)PickupType.knife));
        m.weaponsPickup.Add(I(3, 1, 1, (int)PickupType.knife));
        m.weaponsPickup.Add(I(5, 1, 1, (int)PickupType.gun));
        // Guard 0, turned 180, faces player 0; guards 1 and 2, at rotation 0, turn their backs to
        // their players.
        Guard(m, 1, 1.8f, 180);
        Guard(m, 3, 1.8f, 0);
        Guard(m, 5, 2.5f, 0);
        Load(m);

        // Bare hands and the knife need the guard's back. The Next key turns only the selected
        // player's weapon.
        Run("Shoot");
        // From the front, bare hands don't make the guard sleep and the knife doesn't kill it.
        Assert.NotEqual(GS.Sleep, G(0).guardState);
        Run("Next", "Shoot");
        Assert.NotEqual(GS.Dead, G(0).guardState);
        Assert.NotEqual(inputPlayer.PlayerState.RifleFire, P(0).input.state);
        // Player 1 still holds None.
        Assert.Equal(Player.WeaponType.None, P(1).currentWeapon);

        // Player 1 knifes guard 1 from behind: the guard dies with the knife death flag set, and
        // the kill is counted.
        Run("click switchToWhitePlayer", "Next", "Shoot");
        Assert.Equal(GS.Dead, G(1).guardState);
        Assert.True(G(1).animator.GetBool("DeadKnif"));
        Assert.Equal(1, C.guardsKilled);

        // The sleep gun leaves 2 rounds and starts the bubble at 59; the kill count stays at 1
        // because a sleeper isn't a kill.
        Run("click switchToBluePlayer", "Next", "Shoot", "wait 30");
        Assert.Equal(GS.Sleep, G(2).guardState);
        Assert.Equal(2, P(2).CurrentWeaponBulletCount());
        Assert.Equal("ZzZz 59", G(2).bubbleCurrentText);
        Assert.Equal(1, C.guardsKilled);

        // The knife's victim sinks and lies flat after a moment; the sleeper wakes where it fell.
        Wait(2.5f);
        SunkFlat(G(1));
        // The sleeper wakes within 60 s.
        Assert.True(Until(() => G(2).guardState != GS.Sleep, 60));
        Near(new Vector3(5, 0.6f, 2.5f), G(2).transform.position);
    }

    [Fact]
    public void GunPointInAGate_WhiteGuardOpensOneTimeInThreeElseRefuses_OtherColourJustStops()
    {
        LaserGateOpener Setup(LaserSoldiersColor guard)
        {
            // A 4 by 5 floor with the player on (2, 2), a blue gate at x 0 turned 90, and the
            // guard at z 3.3 just ahead of the player.
            MapStruct m = Floor(4, 5, 2, 2);
            m.laserWalls.Add(I(0, 1, 3, 90, (int)LaserSoldiersColor.Blue, 1));
            Guard(m, 2, 3.3f, 0, guard);
            Load(m);
            // The guard is tied to the gate and is the one the player holds at gunpoint.
            Assert.Equal(Gate(0), G().laserGateOpener);
            Assert.Equal(G(), P().input.gunPointGuard);
            return Gate(0);
        }

        LaserGateOpener gate = Setup(LaserSoldiersColor.White);
        bool opened = false, refused = false, saidNo = false;
        // The loop stops once both answers have been seen. With one yes in three, missing either
        // in 30 tries has a chance of (2/3)^30, under 1 in 190000.
        for (int i = 0; i < 30 && !(opened && refused); i++)
        {
            // One Stop press and one frame per try; firstGuardSayNo then tells which answer came.
            Run("click btnStopClicked", "wait 1");
            if (P().input.firstGuardSayNo) refused = true; else opened = true;
        }
        Assert.True(opened && refused);
        // Its queued answers play out: "No" for the refusals, the lasers off for the yes.
        Assert.True(Until(() => (saidNo |= G().bubbleCurrentText == "No") && gate.middle.MaxLength < 0.1f, 10f));
        // Once the queue has played out, the guard is no longer held at gunpoint.
        Assert.NotEqual(GS.HoldedGunPointStop, G().guardState);

        // A guard of the gate's own colour opens it too.
        gate = Setup(LaserSoldiersColor.Blue);
        // i == 0 forces the first press; further presses come only while the blue guard refuses.
        for (int i = 0; i < 30 && (i == 0 || P().input.firstGuardSayNo); i++) Run("click btnStopClicked", "wait 1");
        Assert.False(P().input.firstGuardSayNo);
        Assert.True(Until(() => gate.middle.MaxLength < 0.1f, 10f));

        // A green guard at a blue gate stops with the stop sound and never refuses. It stays held,
        // and the middle beam stays at full range.
        gate = Setup(LaserSoldiersColor.Green);
        Run("click btnStopClicked", "wait 70");
        Assert.True(P().input.StopAudio.isPlaying);
        Assert.False(P().input.firstGuardSayNo);
        Assert.Equal(GS.HoldedGunPointStop, G().guardState);
        Assert.Equal(gate.maxRange, gate.middle.MaxLength);
    }

    [Fact]
    public void LaserGate_OwnColourGuardOpensFor3_5s_OtherColourBlocked_AlarmForcesOn()
    {
        MapStruct m = Floor(10, 9);
        // The player stands alone far off, so no one sees the guards or gets in their way.
        Remote(m);
        m.laserWalls.Add(I(0, 1, 2, 90, (int)LaserSoldiersColor.Green, 1));
        m.laserWalls.Add(I(9, 1, 2, 270, (int)LaserSoldiersColor.Green, 1));
        // Both guards walk a two-point route from z 0 to z 7, the green one on x 2 and the orange
        // one on x 7. Both gates are green: one stands at x 0 turned 90, the other at x 9 turned
        // 270.
        Guard(m, 2, 0, 0, LaserSoldiersColor.Green, "a", false, 2, 0.5f, 7);
        Guard(m, 7, 0, 0, LaserSoldiersColor.Orange, "b", false, 7, 0.5f, 7);
        Load(m);
        LaserGateOpener own = Gate(0), other = Gate(1);

        // At 3 s the green guard's gate is open, cut to 0.05, while the orange guard's gate stays
        // at full range.
        Wait(3f);
        Assert.Equal(0.05f, own.middle.MaxLength);
        Assert.Equal(other.maxRange, other.middle.MaxLength);
        // At 6 s the green gate is still open, though its guard has gone past z 5; the orange
        // guard is still held below z 2.
        Wait(3f);
        Assert.Equal(0.05f, own.middle.MaxLength);
        Assert.True(G(0).transform.position.z > 5f);
        Assert.True(G(1).transform.position.z < 2f);
        // At 7.5 s the green gate is back at full length.
        Wait(1.5f);
        Assert.Equal(own.maxRange, own.middle.MaxLength);

        // It opens again within 2 s, with the guard still linked to it.
        Assert.True(Until(() => own.middle.MaxLength < 0.1f, 2f));
        Assert.NotNull(G(0).laserGateOpener);
        // An alert brings both gates back to full range within two frames, even while the
        // own-colour guard holds its gate open.
        C.setAlert();
        Host.Frames(2);
        Assert.Equal(own.maxRange, own.middle.MaxLength);
        Assert.Equal(other.maxRange, other.middle.MaxLength);
    }

    [Fact]
    public void QuarterTurnedGates_90And270_GetTheirBoxesAlongTheBeam()
    {
        // An empty map holding only the far player, with gates at x 0 turned 90 and at z 5 turned
        // 270.
        MapStruct m = new MapStruct();
        Remote(m);
        m.laserWalls.Add(I(0, 1, 0, 90, 0, 1));
        m.laserWalls.Add(I(0, 1, 5, 270, 0, 1));
        Load(m);
        foreach (LaserGateOpener gate in new[] { Gate(0), Gate(1) })
            foreach (Hovl_LaserV2 beam in new[] { gate.up, gate.middle, gate.down })
            {
                // For all three beams of both gates the collider sizes are flipped, so the box's
                // long side of 4 runs along the beam; the collider is 0.1 across and the trigger
                // 0.4.
                Assert.True(beam.flipColliderSizes);
                Near(new Vector3(0.1f, 0.1f, 4), beam.collider.size, 0.01f);
                Near(new Vector3(0.4f, 0.4f, 4), beam.colliderTrigguer.size, 0.01f);
            }
    }

    [Fact]
    public void FullStickRunsWhileCanRunOrRunKey_WalksAfterTheToggle()
    {
        // A 3 by 12 floor with the player on (1, 1), facing a long stretch in z.
        Load(Floor(3, 12, 1, 1));
        Assert.Equal("Walk", C.RunWalkBtnText.text);
        float z = P().transform.position.z;
        // Returns the z gained since the last call and resets the mark, so each run is measured on
        // its own.
        float Moved() { float d = P().transform.position.z - z; z = P().transform.position.z; return d; }

        // Thirty frames at full stick, half a second, cover RunSpeed times 0.5 while the button
        // reads Walk.
        Run("Vertical 1 30");
        Assert.Equal(P().input.RunSpeed * 0.5f, Moved(), 1);
        // After the toggle the button reads Run and full stick only walks.
        Run("click onToggleCanRun", "wait 5");
        Assert.Equal("Run", C.RunWalkBtnText.text);
        Run("Vertical 1 30");
        Assert.Equal(P().input.walkSpeed * 0.5f, Moved(), 1);
        // Holding left shift makes it run again.
        Input.SetKey(KeyCode.LeftShift, true);
        Run("Vertical 1 30");
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Equal(P().input.RunSpeed * 0.5f, Moved(), 1);
    }

    [Fact]
    public void CallGuardsCallsAroundTheSelectedPlayerOnly()
    {
        // The guard stands 10 m from the selected player and 5 m from the other.
        MapStruct m = Floor(12, 3, 1, 1, 6, 1);
        Guard(m, 11, 1, 0);
        Load(m);
        // Called from player 0, the guard's HoldOn sound doesn't start within 1 s; called from
        // player 1, it does.
        Run("CallGuards");
        Assert.False(Until(() => G().HoldOn.isPlaying, 1f));
        Run("click switchToWhitePlayer", "CallGuards");
        Assert.True(Until(() => G().HoldOn.isPlaying, 1f));
    }

    [Fact]
    public void EverySightingWaits1sBeforeTheShot_AlsoAfterARetry()
    {
        MapStruct m = Floor(4, 8, 1, 1);
        Guard(m, 1, 6, 180);
        // settle 0 so no frames run between the load and the first check, and the guard's first
        // sighting is timed from the start.
        Load(m, settle: 0);
        for (int i = 0; i < 2; i++)
        {
            // The second round repeats the check after a retry, so the 1 s wait holds again after
            // a reload.
            Assert.True(Until(() => C.alert, 1f));
            float alarm = Time.fixedTime;
            Assert.True(Until(() => P().isDead, 2f));
            // The shot lands between 1 and 1.5 s after the alert.
            Assert.InRange(Time.fixedTime - alarm, 1f, 1.5f);
            Run("wait 120", "click OnRetryClicked", "wait 2");
        }
    }

    [Fact]
    public void Patrol_BounceReversesLoopWrapsAround_NeverOffALedge()
    {
        MapStruct m = Floor(8, 6);
        Remote(m);
        // Guard "b" bounces and guard "l" loops, each on two points along z 3; guard "e" heads for
        // z 9, beyond the 6 deep floor.
        Guard(m, 1, 1, 0, route: "b", routeXyz: new[] { 1, 0.5f, 3, 3, 0.5f, 3 });
        Guard(m, 5, 1, 0, route: "l", loop: true, routeXyz: new[] { 5, 0.5f, 3, 7, 0.5f, 3 });
        Guard(m, 3, 5, 0, route: "e", routeXyz: new[] { 3, 0.5f, 9 });
        Load(m);
        // Each list records a guard's currentIndex only when it changes, so repeated frames add
        // nothing.
        var order = new[] { new List<int>(), new List<int>() };
        Until(() =>
        {
            for (int i = 0; i < 2; i++)
                if (order[i].Count == 0 || order[i].Last() != G(i).currentIndex) order[i].Add(G(i).currentIndex);
            return order.All(o => o.Count >= 4);
        }, 12f);
        // Bouncing runs 1, 2, then back to 1, 0; looping runs 1, 2, then wraps to 0, 1.
        Assert.Equal(new[] { 1, 2, 1, 0 }, order[0].Take(4));
        Assert.Equal(new[] { 1, 2, 0, 1 }, order[1].Take(4));
        // Guard "e" keeps its feet on the floor's top at 0.5 and stops between z 5.2 and 5.5; the
        // last row, z 5, ends at 5.5.
        Assert.Equal(0.5f, G(2).transform.position.y, 2);
        Assert.InRange(G(2).transform.position.z, 5.2f, 5.5f);
    }

    [Fact]
    public void GuardThatLosesSight_ChasesAlongAPath_OrStaysOnTheHunt_BackToPatrol15sAfterTheLastSighting()
    {
        // The player is on (1, 1) and the guard on (1, 6), turned 180 to face it; a wall two
        // blocks high stands at x 3, z 2 and 3.
        MapStruct m = Floor(6, 8, 1, 1);
        foreach (int z in new[] { 2, 3 })
        {
            m.staticBLocks.Add(I(3, 1, z));
            m.staticBLocks.Add(I(3, 2, z));
        }
        Guard(m, 1, 6, 180);
        Load(m, settle: 0);

        // Seen, the player runs behind the wall before the shot.
        Run("Horizontal 1 50");
        Assert.True(C.alert);
        Assert.False(P().isDead);
        bool ran = false;
        // ran latches whether the guard was ever running alerted while the loop waits for it to
        // see the player again, by then past x 2.
        Assert.True(Until(() => { ran |= G().animator.GetBool("RunAlerted"); return G().canSeePlayer; }, 5f));
        Assert.True(ran);
        Assert.True(G().transform.position.x > 2f);

        // Out of reach: an upper deck (top 3.5) the player drops off, out of the guard's sight, to a lower floor.
        m = new MapStruct();
        // The upper deck is y 3 over x 0 to 2 and z 2 to 7; the lower floor is y 0 over z 0 to 1.
        for (int x = 0; x < 3; x++)
        {
            for (int z = 2; z < 8; z++) m.staticBLocks.Add(I(x, 3, z));
            for (int z = 0; z < 2; z++) m.staticBLocks.Add(I(x, 0, z));
        }
        m.players.Add(I(1, 3, 2));
        // The guard is written directly: feet at 3.5 on the deck at z 6, turned 180, white, not
        // looping, with an empty route id.
        m.guards.Add(F(1, 3.5f, 6, 180, 0, 0));
        m.guardsPathIds.Add("");
        Load(m, settle: 0);
        Host.Frames(10);
        Assert.True(C.alert);

        // Backing off the deck's edge at z 2 drops the player below y 2, onto the lower floor.
        Run("Vertical -1 20", "wait 30");
        Assert.True(P().transform.position.y < 2f);
        Wait(1f);
        Assert.False(P().isDead);
        // The guard paths toward the player and gives up 15 s after lastTimeSawPlayer, within 0.1
        // s. It is back on patrol within 2 s after that.
        Assert.Equal(GS.PathingToPlayer, G().guardState);
        Assert.True(Until(() => G().guardState != GS.PathingToPlayer, 15f));
        Assert.Equal(GS.PathingBackToPatrol, G().guardState);
        Assert.InRange(Time.fixedTime - G().lastTimeSawPlayer, 15f, 15.1f);
        Assert.True(Until(() => G().guardState == GS.Patrol, 2f));
    }

    [Fact]
    public void GuardSight_CrouchedPlayerSeenByTheHeadOnly()
    {
        // A hanging block between the guard and a crouched player hides the head, not the hips.
        MapStruct m = Floor(3, 9, 1, 1);
        // A block at y 2 above cell (1, 4) hangs over the gap at y 1, between the guard at z 8 and
        // the player at z 1.
        m.staticBLocks.Add(I(1, 2, 4));
        Guard(m, 1, 8, 180);
        Load(m, settle: 0);
        Run("Crouch", "wait 30");
        Assert.True(P().input.isCrouched);
        // Crouched, no sight check reaches the player, and there is no alert.
        Assert.Equal(0, G().canSeePlayetCount);
        Assert.False(C.alert);

        // Removing the hanging block raises the alert within 0.3 s.
        Object.Destroy(Wfc.findCell(new Vector3(1, 2, 4)).gObj);
        Assert.True(Until(() => C.alert, 0.3f));
    }

    [Fact]
    public void FindCell_RoundsToTheNearestCell_NullOutOfRange()
    {
        // One floor block at the origin under the player, plus one block at cell (4, 1, 8) to look
        // up.
        MapStruct m = Floor(1, 1, 0, 0);
        m.staticBLocks.Add(I(4, 1, 8));
        Load(m);
        // By default (3.6, 1.2, 7.5) rounds to (4, 1, 8), and (4.49, 0.5, 8.49) rounds to the same
        // cell.
        Assert.NotNull(Wfc.findCell(new Vector3(3.6f, 1.2f, 7.5f)));
        Assert.NotNull(Wfc.findCell(new Vector3(4.49f, 0.5f, 8.49f)));
        // With false the first point isn't found while (4.9, 1.9, 8.9) is, which fits dropping the
        // fractions to (4, 1, 8).
        Assert.Null(Wfc.findCell(new Vector3(3.6f, 1.2f, 7.5f), false));
        Assert.NotNull(Wfc.findCell(new Vector3(4.9f, 1.9f, 8.9f), false));
        // z 7.4 rounds to 7, an empty cell.
        Assert.Null(Wfc.findCell(new Vector3(4, 1, 7.4f)));
        // Negative coordinates and ones past the grid give null rather than throwing.
        foreach (Vector3 off in new[] { new Vector3(-1, 0, 0), new Vector3(0, -2, 0), new Vector3(0, 0, 500), new Vector3(0, 30, 0) })
            Assert.Null(Wfc.findCell(off));
    }

    [Fact]
    public void CityWFC_WaterTileChosenFromItsFourSideNeighbours()
    {
        Host.BuildPlanner();
        Host.Frames(2);
        CityWFC.CityMapConstants Code(int x, int z) => Wfc.findCell(new Vector3(x, 0, z)).currentObjCode;
        // World coordinates are five times the cell index and go straight to the manager's click
        // handler.
        void Place(int x, int z) => M.mouseMapClicked(new Vector3(x * 5, 0, z * 5));

        // A 2 x 2 pond, placed back to front: each corner tile faces its two filled sides.
        Place(2, 3);
        Place(3, 3);
        Place(2, 2);
        Place(3, 2);
        Assert.Equal(CityWFC.CityMapConstants.waterFrontRight, Code(2, 2));
        Assert.Equal(CityWFC.CityMapConstants.waterFrontLeft, Code(3, 2));
        Assert.Equal(CityWFC.CityMapConstants.waterBackRight, Code(2, 3));
        Assert.Equal(CityWFC.CityMapConstants.waterBackLeft, Code(3, 3));

        // A cross: the centre, filled on all four sides, is open water; an arm falls back to 0.
        foreach (var (x, z) in new[] { (9, 10), (11, 10), (10, 9), (10, 11), (10, 10) }) Place(x, z);
        // The centre of the cross is open water, and the arm at (9, 10) ends up waterBackRight.
        Assert.Equal(CityWFC.CityMapConstants.waterAll, Code(10, 10));
        Assert.Equal(CityWFC.CityMapConstants.waterBackRight, Code(9, 10));

        // Beyond the map's edge counts as open.
        Place(0, 0);
        Place(1, 0);
        Assert.Equal(CityWFC.CityMapConstants.waterBackRight, Code(0, 0));
    }
}
