/*
 * Plays the game end to end through the Play harness. Each fact opens Play in a using block and
 * drives it with Run's text commands, Open and Drive. Run's commands cover presses by text or
 * style with an optional index, frame counts, pointer hold, move and release, typing, taps and
 * keys. Each fact then checks Play.State, the controls that GUI.lastDrawn records, or the logged
 * lines returned by Run, Open and Drive. Restart starts again from what PlayerPrefs holds, so
 * tests write progress there and restart to reach it. Stubs such as Social, OpenURL and Analytics
 * only log, and the tests look for those lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game offers, played through the start's commands.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartShowsTheIntroWithItsScriptedTrainsAndPlayLeadsToTheGameTypes()
    {
        // The id counter starts from nothing, as in a new process.
        typeof(BaseGameObjectBehaviuor).GetField("_nextId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        using (var play = new Play())
        {
            // Every object's id must be unique once the scene is built from a zeroed counter.
            var ids = UnityEngine.Object.FindObjectsOfType<BaseGameObjectBehaviuor>().Select(item => item.GetId()).ToList();
            Assert.Equal(ids.Count, ids.Distinct().Count());
            var loco = GameUtility.GetCarById(98);
            var start = loco.transform.position;
            var wheel = UnityEngine.Object.FindObjectOfType<Muehlenrad>().transform;
            int switchRail = GameUtility.GetRailSegmentById(86).GetActiveRailIndex();
            // After 300 intro frames, the scripted trains must have moved loco 98 over five units.
            // Segment 86 must be on another rail, the loco's back must be uncoupled and the wheel
            // turned, all while the mode stays Intro.
            play.Run("frames 300");
            Assert.True(Vector3.Distance(start, loco.transform.position) > 5);
            Assert.NotEqual(switchRail, GameUtility.GetRailSegmentById(86).GetActiveRailIndex());
            Assert.False(loco.backConnection.IsConnected());
            Assert.NotEqual(0f, wheel.localEulerAngles.z);
            Assert.Equal(GameMode.Intro, Play.State.CurrentGameMode);

            play.Run("press Play");
            Assert.Equal(GameMode.SelectGameTypeMode, Play.State.CurrentGameMode);
        }
    }

    [Fact]
    public void SoundIsSwitchedOffAndOnAndKeptAcrossStarts()
    {
        using (var play = new Play())
        {
            // Controls without text are pressed by style name; this one mutes the listener.
            play.Run("press enabledSoundButtonStyle");
            Assert.Equal(0f, AudioListener.volume);
            // Muting is stored, so the next start is silent too.
            play.Restart();
            Assert.Equal(0f, AudioListener.volume);
            play.Open(1);
            // Unmuting from inside the pause dialog must restore full volume and leave the
            // listener unpaused.
            play.Run("press pauseButtonStyle", "press disabledSoundButtonStyle");
            Assert.Equal(1f, AudioListener.volume);
            Assert.False(AudioListener.pause);
            play.Restart();
            Assert.True(Play.State.IsSoundEnabled());
        }
    }

    [Fact]
    public void LeaderboardButtonSignsInAndOpensTheLeaderboard()
    {
        using (var play = new Play())
        {
            // One press must sign in (the stub answers at once) and then open the leaderboard.
            string output = play.Run("press leadersButtonStyle");
            Assert.Contains("Social: signed in", output);
            Assert.Contains("Social: leaderboard shown", output);
        }
    }

    [Fact]
    public void PrivacyPolicyButtonOpensThePolicyPage()
    {
        using (var play = new Play())
        {
            Assert.Contains("OpenURL: https://privacy-policy.example/privacy.html", play.Run("press privacyButtonStyle"));
        }
    }

    [Fact]
    public void GameTypesShowStarsLocksComplexityAndBestTimesAndStartEachPuzzle()
    {
        using (var play = new Play())
        {
            play.Run("press Play");
            // A fresh start shows 0/84 stars, which is 28 selector levels times three stars. Two
            // game types are drawn locked and disabled.
            Assert.True(Play.Drawn("0/84", "Label"));
            Assert.Equal(2, GUI.lastDrawn.Count(control => control.style == "lockedLevelButtonStyle" && !control.enabled));

            // Progress written straight into the preferences takes effect at Restart: levels 20
            // and 28 done and a Medium Timesaver record of 42.5. The later presses of Play 2 and
            // Play 3 need those types open.
            PlayerPrefs.SetInt("LVL_COMPLETED_20", 1);
            PlayerPrefs.SetInt("LVL_COMPLETED_28", 1);
            PlayerPrefs.SetFloat("TIMESAVER_RECORD_Medium", 42.5f);
            play.Restart();
            // The index picks the second control drawn in that style, Timesaver's complexity
            // arrow. It brings Timesaver to Medium, whose record is drawn with two decimals.
            play.Run("press Play", "press nextLevelButtonStyle 2");
            Assert.True(Play.Drawn("Record: 42.50", "Label"));
            play.Restart();
            play.Run("press Play");
            // The Medium choice survives a restart: "normal" is drawn, and the third Play starts
            // Timesaver at Medium.
            Assert.True(Play.Drawn("normal", "Label"));

            play.Run("press Play 3");
            Assert.Equal("timesaver", Play.State.currentLevel.name);
            Assert.Equal(LevelComplexity.Medium, Play.State.currentLevel.levelComplexity);
            play.Run("press pauseButtonStyle", "press toLevelsButtonStyle", "press Play 2");
            Assert.Equal(Level.INGLENOOKSIDINGS_ID, Play.State.currentLevel.id);
            // The screen's back button comes after Timesaver's complexity arrow, drawn in the same style.
            play.Run("press closeButtonStyle", "press pauseButtonStyle", "press toLevelsButtonStyle", "press backButtonStyle 2");
            Assert.Equal(GameMode.Intro, Play.State.CurrentGameMode);
        }
    }

    [Fact]
    public void LevelSelectorOpensLevelsInTurnAndShowsTheirStars()
    {
        using (var play = new Play())
        {
            play.Run("press Play", "press Play");
            // Apart from the back button, the selector draws 28 level buttons, and only level 1 is
            // enabled.
            var levels = GUI.lastDrawn.Where(control => control.kind == "Button" && control.style != "backButtonStyle").ToList();
            Assert.Equal(28, levels.Count);
            Assert.Equal(new[] { "1" }, levels.Where(control => control.enabled).Select(control => control.text));

            play.Run("press 1", "press closeButtonStyle");
            // A 150-frame drive finishes level 1. Its dialog leads back to the selector with level
            // 2 open and three stars drawn.
            play.Drive(true, 150);
            play.Run("press toLevelsButtonStyle");
            Assert.True(Play.Drawn("2", "Button"));
            Assert.True(Play.Drawn("threeStarTexture", "Texture"));
            play.Run("press 2");
            Assert.Equal(2, Play.State.currentLevel.id);
            play.Run("press closeButtonStyle", "press pauseButtonStyle", "press toLevelsButtonStyle", "press backButtonStyle");
            Assert.Equal(GameMode.Intro, Play.State.CurrentGameMode);
        }
    }

    [Fact]
    public void PlayingALevelDrivesTheLocoWithTheLeverToItsPlatform()
    {
        using (var play = new Play())
        {
            play.Run("press Play", "press Play", "press 1");
            Assert.Equal(GameMenu.TutorialDialog, Play.State.CurrentGameMenu);
            play.Run("press closeButtonStyle");
            var loco = Play.State.currentControlledCar;
            var start = loco.transform.position.x;
            // Driving forward for 30 frames must carry the loco over two units toward larger x.
            play.Drive(true, 30);
            var stopped = loco.transform.position.x;
            Assert.True(stopped > start + 2);
            // Ten idle frames leave x exactly as it was, so the loco does not roll on once the
            // drive ends.
            play.Run("frames 10");
            Assert.Equal(stopped, loco.transform.position.x);
            // Driving the other way moves it back, and the two drives count as two steps.
            play.Drive(false, 10);
            Assert.True(loco.transform.position.x < stopped);
            Assert.Equal(2, Play.State.completedSteps);
            play.Drive(true, 200);
            Assert.Equal(GameMenu.LevelCompletedDialog, Play.State.CurrentGameMenu);
        }
    }

    [Fact]
    public void LevelCompletedGivesStarsMarksTheLevelDoneAndLeadsToTheNext()
    {
        using (var play = new Play())
        {
            play.Open(1);
            // One drive completes level 1 in a single move, which earns three stars and marks the
            // level done.
            play.Drive(true, 150);
            Assert.True(Play.Drawn("threeStarTextureCompleted", "Texture"));
            Assert.True(Play.Drawn("Moves: 1", "Label"));
            Assert.True(LevelManager.IsLevelCompleted(1));
            Assert.Equal(3, LevelManager.GetLevelStars(1));
            play.Run("press nextLevelButtonStyle");
            Assert.Equal(2, Play.State.currentLevel.id);
            Assert.Equal(GameMode.PlayMode, Play.State.CurrentGameMode);
        }
    }

    [Fact]
    public void TimedPuzzleCompletedShowsTheTimeAndReportsTheRecord()
    {
        using (var play = new Play(debug: true))
        {
            // Signing in first lets the result be reported. Play 2 opens Inglenook Sidings, then
            // the throttle is held, the pointer moved by 0, 30 and thirty frames run before
            // release and a forced completion.
            play.Run("press leadersButtonStyle", "press Play", "press Play 2", "press closeButtonStyle", "hold throttle", "frames 1", "move 0 30", "frames 30", "release");
            GameManager.GetInstance().CompleteCurrentLevel();
            // Level 1 at 829 shows 29 frames reading near one second, so these thirty-odd frames
            // give "Your Time: 1.…". That is a best under 2, reported to the easy Inglenook board.
            string output = play.Run("frames 1");
            Assert.Contains("Social: score", output);
            Assert.Contains("reported to leaderboard_inglenook_easy", output);
            Assert.True(Play.Drawn("New record!", "Label"));
            Assert.Contains(GUI.lastDrawn, control => control.text.StartsWith("Your Time: 1."));
            Assert.True(LevelManager.GetInglenooksBestTime(LevelComplexity.Easy) < 2);
        }
    }

    [Fact]
    public void AndroidReleaseShowsAnInterstitialFromLevelFive()
    {
        using (var play = new Play(android: true))
        {
            PlayerPrefs.SetInt("LVL_COMPLETED_2", 1);
            play.Restart();
            play.Open(3);
            GameManager.GetInstance().CompleteCurrentLevel();
            // Completing level 3 and pressing next reaches level 4 with no interstitial.
            // Completing 4 and pressing next reaches 5, and only then is the ads line logged.
            Assert.DoesNotContain("Ads: interstitial", play.Run("frames 1", "press nextLevelButtonStyle"));
            GameManager.GetInstance().CompleteCurrentLevel();
            Assert.Contains("Ads: interstitial", play.Run("frames 1", "press nextLevelButtonStyle"));
            Assert.Equal(5, Play.State.currentLevel.id);
        }
    }

    [Fact]
    public void PauseShowsTheLevelRetriesAndLeavesAndItsBackButtonCloses()
    {
        using (var play = new Play())
        {
            play.Open(1);
            play.Drive(true, 20);
            play.Run("press pauseButtonStyle");
            Assert.Equal(GameMenu.PauseDialog, Play.State.CurrentGameMenu);
            Assert.True(Play.Drawn("Level 1", "Label"));
            play.Run("press backButtonStyle");
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
            // Retry restarts the level with no steps counted and the dialog closed.
            play.Run("press pauseButtonStyle", "press retryLevelButtonStyle");
            Assert.Equal(0, Play.State.completedSteps);
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
            play.Run("press pauseButtonStyle", "press toLevelsButtonStyle");
            Assert.Equal(GameMode.LevelSelector, Play.State.CurrentGameMode);
        }
    }

    [Fact]
    public void InglenookSidingsDealsRandomWagonsAndTargetsItsTutorialOnceAndTimesFromTheLever()
    {
        using (var play = new Play(debug: true))
        {
            play.Run("press Play", "press Play 2");
            // The first visit opens on the tutorial. The board deals eight distinct wagon types,
            // and the first of its three targets has a type found among the wagons after the first
            // four.
            Assert.Equal(GameMenu.TutorialDialog, Play.State.CurrentGameMenu);
            var wagons = LevelManager.GetCars().Where(car => car.GetCarType() != CarType.Loco).Select(car => car.GetCarType()).ToList();
            Assert.Equal(8, wagons.Distinct().Count());
            Assert.Equal(3, LevelManager.GetTargets().Count);
            Assert.Contains(LevelManager.GetTargets()[0].GetCarType(), wagons.Skip(4));
            // The timer still reads 0.00 thirty frames after closing: it starts with the throttle,
            // not with the level.
            play.Run("press closeButtonStyle", "frames 30");
            Assert.True(Play.Drawn("0.00", "Label"));
            play.Run("hold throttle", "frames 29");
            float timer = float.Parse(GUI.lastDrawn.Single(control => control.style == "movesLabelStyle").text, CultureInfo.InvariantCulture);
            Assert.InRange(timer, 0.9f, 1f);

            // The tutorial shows once; after a restart the same path lands on the root menu.
            play.Restart();
            play.Run("press Play", "press Play 2");
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
        }
    }

    [Fact]
    public void TimesaverRemovesWagonsAndSwapsTargetsByComplexity()
    {
        using (var play = new Play(debug: true))
        {
            // Timesaver, with no complexity change, keeps the loco, an Open and a Fridge, checked
            // in enum order, and places two targets on segments 2 and 11.
            play.Run("press Play", "press Play 3", "frames 1");
            var cars = LevelManager.GetCars().Select(car => car.GetCarType()).OrderBy(type => type);
            Assert.Equal(new[] { CarType.Loco, CarType.Open, CarType.Fridge }, cars);
            var targets = UnityEngine.Object.FindObjectsOfType<TargetBehaviour>();
            Assert.Equal(2, targets.Length);
            var places = targets.Select(target => target.GetCenterPoint().segment.GetId()).OrderBy(id => id);
            Assert.Equal(new[] { 2, 11 }, places);

            play.Run("press pauseButtonStyle", "press toLevelsButtonStyle");
            // Three presses of Timesaver's complexity arrow reach a setting with six cars and four
            // targets.
            play.Run("press nextLevelButtonStyle 2", "press nextLevelButtonStyle 2", "press nextLevelButtonStyle 2", "press Play 3", "frames 1");
            Assert.Equal(6, LevelManager.GetCars().Count);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<TargetBehaviour>().Length);
        }
    }

    [Fact]
    public void EditorBuildsABoardSavesItAndPlayTestsIt()
    {
        using (var play = new Play(debug: true))
        {
            play.Run("press le");
            Assert.Equal(GameMode.EditorMode, Play.State.CurrentGameMode);
            Assert.True(GameManager.GetInstance().gameGrid.GetComponent<GridFramework.Renderers.GridRenderer>().enabled);
            int toolbar = CanvasButtons();
            // Pressed once, each toolbar menu adds the given number of canvas elements; pressed
            // again, it closes, so the count returns before the next menu.
            foreach (var menu in new[] { "SG 5", "CR 10", "TR 10", "FL 17", "ENV 22" })
            {
                play.Run("press " + menu.Split(' ')[0]);
                Assert.Equal(toolbar + int.Parse(menu.Split(' ')[1]), CanvasButtons());
                play.Run("press " + menu.Split(' ')[0]);
            }
            // These presses leave two tiles at different places, with the car's centre on the
            // first tile found. Its id is kept for the tap below.
            play.Run("press SG", "press SR", "press SG", "press SR", "press CR", "press CL");
            var tiles = UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>();
            Assert.Equal(2, tiles.Length);
            Assert.NotEqual(tiles[0].transform.position, tiles[1].transform.position);
            var loco = UnityEngine.Object.FindObjectOfType<ConcreteCarBehaviour>();
            Assert.Equal(tiles[0], loco.GetCenterPoint().segment);
            int locoId = loco.GetId();

            // The star fields keep only numbers.
            play.Run("press ST", "type 7", "type x 2", "frames 1");
            Assert.Equal("50", GUI.lastDrawn.Where(control => control.kind == "TextField").Last().text);
            play.Run("type 3 2", "press OK", "press SV", "type board", "press OK");
            Assert.True(File.Exists(Path.Combine(play.DataDir, "userLevels", "board")));
            play.Run("press PL");
            Assert.Equal(GameMode.PlayWhileEditingMode, Play.State.CurrentGameMode);
            // The 7 typed into the first star field becomes the play test's two-star step count.
            Assert.Equal(7, Play.State.currentLevel.twoStarsSteps);
            // Tapping the car by id takes control of it, and a 60-frame drive completes the board.
            // OK returns to the editor with both tiles kept.
            play.Run("tap " + locoId);
            play.Drive(true, 60);
            Assert.Equal(GameMenu.LevelCompletedDialog, Play.State.CurrentGameMenu);
            play.Run("press OK");
            Assert.Equal(GameMode.EditorMode, Play.State.CurrentGameMode);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>().Length);
            play.Restart();
            // After a restart the editor's load list offers the saved board, which comes back with
            // both tiles.
            play.Run("press le", "press LD", "press board");
            Assert.Equal("board", Play.State.currentLevel.name);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>().Length);
            play.Run("press backButtonStyle");
            Assert.Equal(GameMode.Intro, Play.State.CurrentGameMode);
        }
    }

    static int CanvasButtons()
    {
        // Counts every active element under a canvas, not only buttons.
        return UnityEngine.EventSystems.EventSystem.Elements().Count();
    }

    [Fact]
    public void RatingDialogOpensOnceSomeDaysAfterTheFirstStart()
    {
        using (var play = new Play())
        {
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
            // A first-start time backdated by the dialog frequency makes the next start open the
            // rating dialog. Rate logs the store page, and a later start does not show the dialog
            // again.
            PlayerPrefs.SetString(GameGUI.MARKET_RATE_DIALOG_TIME_KEY, DateTime.Now.AddDays(-GameConstants.MARKET_DIALOG_FREQUENCY_DAYS).ToString());
            play.Restart();
            Assert.Equal(GameMenu.MarketDialog, Play.State.CurrentGameMenu);
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=" + GameConstants.ANDROID_PACKAGE_ID, play.Run("press Rate"));
            play.Restart();
            Assert.Equal(GameMenu.Root, Play.State.CurrentGameMenu);
        }
    }

    [Fact]
    public void BackReturnsToTheIntroAndOnAndroidTheBackKeyQuitsFromIt()
    {
        using (var play = new Play(android: true))
        {
            play.Run("press Play", "press backButtonStyle");
            Assert.Equal(GameMode.Intro, Play.State.CurrentGameMode);
            play.Run("press Play", "press Play", "key Escape");
            Assert.Equal(GameMode.Intro, Play.State.CurrentGameMode);
            play.Open(1);
            play.Run("key Escape");
            Assert.Equal(GameMenu.PauseDialog, Play.State.CurrentGameMenu);
            Assert.False(play.Host.QuitRequested);
            // The first Escape leaves the selector for the intro. The second calls
            // Application.Quit, which the stub turns into Player.quitRequested.
            play.Run("press backButtonStyle", "press pauseButtonStyle", "press toLevelsButtonStyle", "key Escape", "key Escape");
            Assert.True(play.Host.QuitRequested);
        }
    }

    [Fact]
    public void AnalyticsReportGameStartLevelStartCompleteAndQuit()
    {
        using (var play = new Play())
        {
            // The output of all three calls is joined. The Analytics stub logs each event as its
            // name and arguments separated by spaces, hence "LevelStart 1".
            string output = play.Open(1) + play.Drive(true, 150) + play.Run("press retryLevelButtonStyle", "press pauseButtonStyle", "press toLevelsButtonStyle");
            Assert.Contains("Analytics: GameStart", output);
            Assert.Contains("Analytics: LevelStart 1", output);
            Assert.Contains("Analytics: LevelComplete 1", output);
            Assert.Contains("Analytics: LevelQuit 1", output);
        }
    }

    [Fact]
    public void TextsAreRussianOnARussianMachineAndEnglishOtherwise()
    {
        string[] names = { "LC_ALL", "LC_MESSAGES", "LANG" };
        // The locale variables are process-wide, so they are saved and then restored in finally.
        var saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
        try
        {
            // With LC_ALL and LC_MESSAGES cleared, LANG alone decides the stub's language.
            Environment.SetEnvironmentVariable("LC_ALL", null);
            Environment.SetEnvironmentVariable("LC_MESSAGES", null);
            using (var play = new Play())
            {
                // The stub reads LANG on each get, so the next frame's texts change. The game's
                // own name stays English.
                Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
                play.Run("frames 1");
                Assert.True(Play.Drawn("Играть", "Button"));
                Assert.Equal("Inglenook Sidings", Strings.Get(Strings.InglenookSidings));
                // A German locale is Unknown to the stub and falls back to English.
                Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
                play.Run("frames 1");
                Assert.True(Play.Drawn("Play", "Button"));
            }
        }
        finally
        {
            for (int i = 0; i < names.Length; i++)
            {
                Environment.SetEnvironmentVariable(names[i], saved[i]);
            }
        }
    }

    [Fact]
    public void DevelopmentBuildMarksRailEndsAndCarPointsThatFollowThem()
    {
        using (var play = new Play(debug: true))
        {
            play.Open(1);
            var loco = Play.State.currentControlledCar;
            var rail = GameUtility.GetRailSegmentById(loco.GetCenterPoint().segment.GetId()).GetActiveRail();
            // In a development build each rail end gets a debug object at its point.
            Assert.Equal(rail.point1, rail.debugObject1.transform.position);
            // The sphere at the loco's front point must follow it as it drives.
            var marker = Player.Objects().Where(o => o.name == "Sphere").Select(o => o.transform)
                .First(sphere => sphere.position == loco.GetFrontPoint().position);
            play.Drive(true, 20);
            Assert.Equal(loco.GetFrontPoint().position, marker.position);
        }
    }
}
