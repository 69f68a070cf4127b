/*
 * Exercises the game's rules through Play instances, mostly in debug mode, each of which starts a
 * new host with its own data folder. Tests drive the game with command lines such as press, tap,
 * hold, move, type and frames. They then inspect shared state through GameManager, LevelManager,
 * PlayerPrefs and the controls that the last frame recorded in GUI.lastDrawn. Some tests write
 * PlayerPrefs and then call Restart, so their checks run on a host started after those values were
 * set. StandAt places a car on a target directly instead of driving it there. Board turns the
 * scene into sorted text, so a saved and reloaded level can be compared line by line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the game rests on: stars, unlocking, best times, complexity, targets, switches,
/// couplings, level files and the intro's scripts.
/// </summary>
public class RuleTests
{
    [Fact]
    public void StarsComeFromTheMovesAndTheBestAreKept()
    {
        // With two stars at 4 moves and three at 2, the results are 2 moves → 3, 3 and 4 → 2, and
        // 5 → 1, so each threshold includes its own count.
        var level = new Level { twoStarsSteps = 4, threeStarsSteps = 2 };
        Assert.Equal(new[] { 3, 2, 2, 1 }, new[] { 2, 3, 4, 5 }.Select(level.GetStarsCount));

        using (var play = new Play())
        {
            play.Open(1);
            // A single 150-frame forward drive is enough to finish level 1 with three stars, as
            // the next assert checks.
            play.Drive(true, 150);
            Assert.Equal(3, LevelManager.GetLevelStars(1));
            play.Run("press retryLevelButtonStyle");
            // After the retry, a short forward and back drive add extra lever moves before the
            // finishing drive.
            play.Drive(true, 20);
            play.Drive(false, 5);
            play.Drive(true, 150);
            // The dialog draws this worse run as one star, yet the stored stars for level 1 and
            // the total stay at 3, so a later result never lowers the kept best.
            Assert.True(Play.Drawn("oneStarTextureCompleted"));
            Assert.Equal(3, LevelManager.GetLevelStars(1));
            Assert.Equal(3, LevelManager.GetTotalStarsCount());
        }
    }

    [Fact]
    public void ALevelOpensWithTheOneBeforeItAndEachPuzzleWithItsOwnLevel()
    {
        using (var play = new Play())
        {
            // The completion flags are written before Restart, so the menus of the new host are
            // built after levels 5 and 20 are marked done.
            PlayerPrefs.SetInt("LVL_COMPLETED_5", 1);
            PlayerPrefs.SetInt("LVL_COMPLETED_20", 1);
            play.Restart();
            play.Run("press Play");
            // On the first menu exactly one locked button is drawn: Inglenook Sidings appears as
            // an enabled control and Timesaver does not.
            Assert.Single(GUI.lastDrawn, control => control.style == "lockedLevelButtonStyle");
            Assert.True(Play.Drawn("Inglenook Sidings"));
            Assert.False(Play.Drawn("Timesaver"));
            // The second Play press leads to the level list, where 6 is drawn enabled and neither
            // 2 nor 7 is.
            play.Run("press Play");
            Assert.True(Play.Drawn("6"));
            Assert.False(Play.Drawn("2"));
            Assert.False(Play.Drawn("7"));
        }
    }

    [Fact]
    public void BestTimesKeepTheFastestForEachComplexity()
    {
        using (var play = new Play())
        {
            // Set returns true only when the time beats the stored one: 10 is kept, 12 is refused
            // and 8 replaces 10.
            Assert.True(LevelManager.SetInglenooksBestTime(10f, LevelComplexity.Easy));
            Assert.False(LevelManager.SetInglenooksBestTime(12f, LevelComplexity.Easy));
            Assert.True(LevelManager.SetInglenooksBestTime(8f, LevelComplexity.Easy));
            Assert.Equal(8f, LevelManager.GetInglenooksBestTime(LevelComplexity.Easy));
            // A complexity with no recorded time reads as float.MaxValue, and Timesaver keeps its
            // own table apart from Inglenook's.
            Assert.Equal(float.MaxValue, LevelManager.GetInglenooksBestTime(LevelComplexity.Medium));
            Assert.Equal(float.MaxValue, LevelManager.GetTimesaverBestTime(LevelComplexity.Easy));
            Assert.True(LevelManager.SetTimesaverBestTime(20f, LevelComplexity.Easy));
            Assert.False(LevelManager.SetTimesaverBestTime(30f, LevelComplexity.Easy));
        }
    }

    [Fact]
    public void ComplexityStepsWithinEachPuzzlesRange()
    {
        // Next and previous wrap around the whole enum: VeryHard steps to Easy and Easy steps back
        // to VeryHard.
        Assert.Equal(LevelComplexity.Medium, LevelComplexity.Easy.GetNextComplexity());
        Assert.Equal(LevelComplexity.Easy, LevelComplexity.VeryHard.GetNextComplexity());
        Assert.Equal(LevelComplexity.VeryHard, LevelComplexity.Easy.GetPreviousComplexity());
        Assert.Equal(LevelComplexity.Hard, LevelComplexity.VeryHard.GetPreviousComplexity());

        using (var play = new Play(debug: true))
        {
            // Two presses of the next arrow take Inglenook up to hard, which shows that a fresh
            // data folder starts at Easy.
            play.Run("press Play", "press nextLevelButtonStyle", "press nextLevelButtonStyle");
            Assert.True(Play.Drawn("hard"));
            // Inglenook stops at hard: only Timesaver's arrow is left.
            Assert.Single(GUI.lastDrawn, control => control.style == "nextLevelButtonStyle");
            // Going back once lands on Medium, labelled normal, and the choice is stored as a
            // string under the Inglenook key.
            play.Run("press backButtonStyle");
            Assert.True(Play.Drawn("normal"));
            Assert.Equal("Medium", PlayerPrefs.GetString(GameGUI.CHOOSED_COMPLEXITY_KEY_INGLENOOKS));
        }
    }

    [Fact]
    public void PuzzleTargetsAndWagonsFollowTheComplexity()
    {
        using (var play = new Play(debug: true))
        {
            // The game type is set on the shared state before each batch of loads. The arrays are
            // indexed by the enum's integer value: Inglenook gives 3, 4 and 5 targets from Easy to
            // Hard.
            Play.State.currentGameType = GameType.InglenookSidings;
            foreach (var complexity in new[] { LevelComplexity.Easy, LevelComplexity.Medium, LevelComplexity.Hard })
            {
                LevelManager.LoadLevel("inglenookSidings", LoadLevelType.Resource, complexity);
                Assert.Equal(complexity.GetInglenooksTargetsCount(), LevelManager.GetTargets().Count);
                Assert.Equal(new[] { 3, 4, 5 }[(int)complexity], LevelManager.GetTargets().Count);
            }
            Play.State.currentGameType = GameType.Timesaver;
            foreach (var complexity in new[] { LevelComplexity.Easy, LevelComplexity.Medium, LevelComplexity.Hard, LevelComplexity.VeryHard })
            {
                LevelManager.LoadLevel("timesaver", LoadLevelType.Resource, complexity);
                // One frame runs before the cars are counted. Timesaver then has 3 to 6 cars from
                // Easy to VeryHard, and only VeryHard includes a Pass car.
                play.Run("frames 1");
                Assert.Equal(new[] { 3, 4, 5, 6 }[(int)complexity], LevelManager.GetCars().Count);
                Assert.Equal(complexity == LevelComplexity.VeryHard, LevelManager.GetCars().Any(car => car.GetCarType() == CarType.Pass));
            }
        }
    }

    // Puts the car where the target stands, shifted along the rail, and lets the game check the targets.
    static void StandAt(CarBehaviour car, TargetBehaviour target, float shift)
    {
        // Each point keeps its segment and base point, and only its distance along the rail grows
        // by shift, so front, back and center move by the same amount.
        Func<CarPointState, CarPointState> moved = point => new CarPointState { segment = point.segment, basePoint = point.basePoint, distance = point.distance + shift };
        car.SetPoints(moved(target.GetFrontPoint()), moved(target.GetBackPoint()), moved(target.GetCenterPoint()));
        // The check is called directly, so its result shows in the game menu without running a
        // frame.
        TargetBehaviour.CheckTargetsCompletion();
    }

    [Fact]
    public void ATargetIsMetOnlyByACarOfItsTypeCloseByAndDestroyedTargetsDontCount()
    {
        using (var play = new Play(debug: true))
        {
            play.Open(3);
            var target = LevelManager.GetTargets().Single();
            // In level 3, car 20 on the target leaves the menu at Root. Car 22 shifted 0.6 also
            // fails, and at 0.4 it completes the level, so the allowed offset lies between those
            // two values.
            StandAt(GameUtility.GetCarById(20), target, 0);
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
            StandAt(GameUtility.GetCarById(22), target, 0.6f);
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
            StandAt(GameUtility.GetCarById(22), target, 0.4f);
            Assert.Equal(GameMenu.LevelCompletedDialog, Play.State.CurrentGameMenu);
        }
        using (var play = new Play(debug: true))
        {
            // Easy Timesaver destroys two wagons' targets while loading; only the other two count.
            play.Run("press Play", "press Play 3", "frames 1");
            // Four targets stay listed, yet setting a car of the matching type on each
            // TargetBehaviour still found in the scene is enough to complete the level.
            Assert.Equal(4, LevelManager.GetTargets().Count);
            foreach (var target in UnityEngine.Object.FindObjectsOfType<TargetBehaviour>())
            {
                StandAt(GameUtility.GetCarByType(target.GetCarType()), target, 0);
            }
            Assert.Equal(GameMenu.LevelCompletedDialog, Play.State.CurrentGameMenu);
        }
    }

    [Fact]
    public void ASwitchIsRefusedWhileACarStandsOnIt()
    {
        using (var play = new Play(debug: true))
        {
            // In level 2, a 38-frame forward drive leaves a car standing on switch tile 3.
            play.Open(2);
            var tile = GameUtility.GetRailSegmentById(3);
            var cross = Player.Objects().Single(gameObject => gameObject.name == "switch_cross").transform;
            play.Drive(true, 38);
            Assert.True(tile.HasCar());
            // The refused tap prints its message, keeps rail 1 active and leaves the cross marker
            // at the tile's x.
            Assert.Contains("Cant shitch", play.Run("tap 3"));
            Assert.Equal(1, tile.GetActiveRailIndex());
            Assert.Equal(tile.transform.position.x, cross.position.x);
            // After backing off for 60 frames, the same tap succeeds: rail 0 becomes active and
            // the cross moves to x = 100.
            play.Drive(false, 60);
            play.Run("tap 3");
            Assert.Equal(0, tile.GetActiveRailIndex());
            Assert.Equal(100f, cross.position.x);
        }
    }

    [Fact]
    public void ALeverHeldAgainstATrackEndLeavesTheTrainStanding()
    {
        using (var play = new Play(debug: true))
        {
            play.Open(2);
            var loco = Play.State.currentControlledCar;
            // The lever is pushed forward and held for 150 frames and is never released, so the
            // train runs into the end of the track.
            play.Run("hold throttle", "frames 1", "move 0 60", "move 0 60", "frames 150");
            var end = loco.transform.position;
            // Thirty more frames leave the loco where it was, the lever's x angle reads 0 and no
            // dialog has opened.
            play.Run("frames 30");
            Assert.Equal(end, loco.transform.position);
            Assert.Equal(0f, GameManager.GetThrottle().transform.localEulerAngles.x);
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
        }
    }

    [Fact]
    public void ATrainCouplesWhatItRunsIntoAndPartsAtATappedCoupling()
    {
        using (var play = new Play(debug: true))
        {
            // In level 3, loco 20 runs into wagon 22. The one coupling found is joined, is the
            // front connection of both cars and is playing its connect sound.
            play.Open(3);
            var loco = GameUtility.GetCarById(20);
            var wagon = GameUtility.GetCarById(22);
            play.Drive(true, 150);
            var coupling = UnityEngine.Object.FindObjectOfType<CarConnection>();
            Assert.True(coupling.IsConnected());
            Assert.Equal(coupling, loco.frontConnection);
            Assert.Equal(coupling, wagon.frontConnection);
            Assert.True(coupling.connectAudio.isPlaying);
            // Once coupled, the wagon stands at x 6.25, checked to two decimal places.
            Assert.Equal(6.25f, wagon.transform.position.x, 2);
            play.Drive(false, 20);
            // Backing pulls the wagon along, keeping it exactly 1.5 ahead of the loco in x.
            Assert.Equal(loco.transform.position.x + 1.5f, wagon.transform.position.x, 2);
            // Once tapped apart, backing again leaves the wagon where it stood while the loco
            // pulls more than 3 away.
            play.Run("tap " + coupling.GetId());
            Assert.False(coupling.IsConnected());
            var parked = wagon.transform.position;
            play.Drive(false, 20);
            Assert.Equal(parked, wagon.transform.position);
            Assert.True(wagon.transform.position.x - loco.transform.position.x > 3);
        }
    }

    [Fact]
    public void TappingAnotherLocoTakesControlOfIt()
    {
        using (var play = new Play())
        {
            // Level 10 is marked done before the restart, so that Open can reach level 11 through
            // the menus.
            PlayerPrefs.SetInt("LVL_COMPLETED_10", 1);
            play.Restart();
            play.Open(11);
            var first = GameUtility.GetCarById(20);
            var second = GameUtility.GetCarById(21);
            Assert.Equal(first, Play.State.currentControlledCar);
            // Tapping loco 21 hands it control: its smoke turns on, the first loco's smoke turns
            // off and its horn plays.
            play.Run("tap 21");
            Assert.Equal(second, Play.State.currentControlledCar);
            Assert.True(second.transform.Find("Smoke").GetComponent<ParticleSystem>().enableEmission);
            Assert.False(first.transform.Find("Smoke").GetComponent<ParticleSystem>().enableEmission);
            Assert.True(second.hornAudio.isPlaying);
            // A drive after the switch leaves the first loco standing, so the lever moves only the
            // controlled car.
            var start = first.transform.position;
            play.Drive(true, 10);
            Assert.Equal(start, first.transform.position);
        }
    }

    [Fact]
    public void ATileDraggedOrTurnedInTheEditorTakesItsRailsAlong()
    {
        using (var play = new Play(debug: true))
        {
            // These editor presses leave rail tiles in the scene; the test drags the one at index
            // 1 of the tiles found.
            play.Run("press le", "press SG", "press editor_segments_curved", "press SG", "press SR");
            var tiles = UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>();
            var tile = tiles[1];
            var rail = tile.GetActiveRail();
            var start = tile.transform.position;
            // The rail's end point is recorded relative to the tile, so it can be checked that the
            // drag carries the rail by the same offset.
            var offset = rail.point2 - start;
            play.Run("hold " + tile.GetId(), "move 150 -100", "release");
            var cell = tile.transform.position;
            Assert.NotEqual(start, cell);
            // After release, the tile sits exactly on the nearest hex face of the game grid, so a
            // drop snaps to a cell.
            Assert.Equal(cell, GridFramework.Extensions.Nearest.HexGridNearestExtensions.NearestFace(GameManager.GetInstance().gameGrid, cell));
            Assert.Equal(offset, rail.point2 - cell);
            // Pressing -> turns the tile a sixth of a turn: the rail end is expected at its old
            // spot rotated by -π/3 about the tile, checked to four places in x and z.
            var turned = GameUtility.RotatePoint(cell, rail.point2, -Mathf.PI / 3);
            play.Run("press ->");
            Assert.Equal(turned.x, rail.point2.x, 4);
            Assert.Equal(turned.z, rail.point2.z, 4);
            // With LCK pressed, the same drag leaves the tile in place and IsLocked reads true.
            play.Run("press LCK", "hold " + tile.GetId(), "move 150 -100", "release");
            Assert.Equal(cell, tile.transform.position);
            Assert.True(tile.IsLocked);

            // A new tile takes the cell that the first one left; the same drag is refused by the tile now there.
            play.Run("press SG", "press SR");
            var next = UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>()[0];
            Assert.Equal(start, next.transform.position);
            // While held, the new tile follows the pointer; only on release is it put back at
            // start.
            play.Run("hold " + next.GetId(), "move 150 -100");
            Assert.NotEqual(start, next.transform.position);
            play.Run("release");
            Assert.Equal(start, next.transform.position);
            // DEL removes the new tile after one frame. Two tiles remain, and the reference
            // compares equal to null, which is Unity's test for a destroyed object.
            play.Run("press DEL", "frames 1");
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>().Length);
            Assert.True(next == null);
        }
    }

    /// <summary>
    /// Returns the tile, car, target and scenery lines of Host.Show plus one line per coupling,
    /// built from the ids of its two cars and its connected flag. The lines are sorted ordinally,
    /// so the order of creation has no effect on the comparison.
    /// </summary>
    static List<string> Board()
    {
        // Couplings are made anew on each load, so their own ids are left out.
        return Host.Show().Split('\n').Where(line => line.StartsWith("  tile") || line.StartsWith("  car") || line.StartsWith("  target") || line.StartsWith("  scenery"))
            .Concat(UnityEngine.Object.FindObjectsOfType<CarConnection>().Select(coupling => coupling.firstCar.GetId() + "-" + coupling.secondCar.GetId() + " " + coupling.IsConnected()))
            .OrderBy(line => line, StringComparer.Ordinal).ToList();
    }

    [Fact]
    public void ALevelSavedInTheEditorLoadsBackTheSame()
    {
        using (var play = new Play(debug: true))
        {
            // Loading the resource levels and then intro gives the reference board.
            play.Run("press le", "press LD", "press Load resource levels");
            play.Run("press LD", "press intro");
            // On a machine that writes decimal commas, level files are read and written the same.
            var bundled = Board();
            // Setting CurrentCulture changes the culture of the current thread for the rest of
            // this test, including the reload and the save below.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            play.Run("press LD", "press intro");
            Assert.Equal(bundled, Board());
            // The tap and presses turn tile 86 into an InnerSwitch, as the next assert shows. The
            // typed 9 and 4 2 end up as the two- and three-star steps checked after the reload.
            play.Run("tap 86", "press SW", "press ST", "type 9", "type 4 2", "press OK");
            var saved = Board();
            Assert.Contains("  tile 86 InnerSwitch rail 1 at (-4.00, 0.00) rotation 0", saved);
            // Three of the coupling lines end in True, so those couplings count as connected.
            Assert.Equal(3, saved.Count(line => line.EndsWith("True")));
            // Saving as copy, loading another level and then loading copy must reproduce the same
            // board and step limits.
            play.Run("press SV", "type copy", "press OK", "press LD", "press level1", "press LD", "press copy");
            Assert.Equal(saved, Board());
            Assert.Equal(9, Play.State.currentLevel.twoStarsSteps);
            Assert.Equal(4, Play.State.currentLevel.threeStarsSteps);
        }
    }

    [Fact]
    public void IntroScriptsMoveSwitchConnectWaitAndSkipMissingCars()
    {
        using (var play = new Play())
        {
            // Stops the intro's own scripts, so only the script built here moves anything.
            LevelInstructionsExecutor.StopAllInstructions();
            play.Run("frames 1");
            var loco = GameUtility.GetCarById(100);
            float start = loco.transform.position.x;
            // Id 555 matches no car, so that step is skipped and the rest still runs. Loco 100
            // moves 1.5 forward, tile 81 switches to rail 1 and the loco's front connection stays
            // unjoined.
            var script = new List<LevelIntruction>
            {
                new LevelIntruction { instructionType = LevelIntructionType.AddDistance, objectId = 555, arg1 = "3" },
                new LevelIntruction { instructionType = LevelIntructionType.AddDistance, objectId = 100, arg1 = "1.5", arg2 = "forward" },
                new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 81 },
                new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, objectId = 100, arg1 = "front" },
                new LevelIntruction { instructionType = LevelIntructionType.Wait, arg1 = "1" },
            };
            GameManager.GetInstance().gameObject.AddComponent<LevelInstructionsExecutor>().ExecuteInstructions(script, false);
            play.Run("frames 20");
            // After 20 frames the loco has moved at least 1.5 and at most 1.61, which allows a
            // small overshoot.
            Assert.InRange(loco.transform.position.x - start, 1.5f, 1.61f);
            Assert.Equal(1, GameUtility.GetRailSegmentById(81).GetActiveRailIndex());
            Assert.False(loco.frontConnection.IsConnected());
            // At 45 frames the one-second wait is still running, and by 55 it has ended, so
            // isExecutingInstructions clears only when the wait finishes.
            play.Run("frames 25");
            Assert.True(Play.State.isExecutingInstructions);
            play.Run("frames 10");
            Assert.False(Play.State.isExecutingInstructions);
        }
    }
}
