/*
 * Checks the bundled levels through a debug Play. The first test loads each file under
 * Resources/Levels directly and runs two frames; it requires no printed exception and at least one
 * car. The second opens each campaign level through the menus and feeds its solution file to
 * Play.Step line by line; it requires the completed dialog and three stars.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The bundled levels: each loads cleanly, and each campaign level is completed by driving, with the
/// solution in solutions/, earning its three stars.
/// </summary>
public class LevelTests
{
    [Fact]
    public void EveryLevelLoadsWithoutAnError()
    {
        using (var play = new Play(debug: true))
        {
            var names = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels")).Select(Path.GetFileNameWithoutExtension).ToList();
            // Pins the bundled set at 31 files, so adding or removing a level file means changing
            // this number.
            Assert.Equal(31, names.Count);
            foreach (var name in names)
            {
                LevelManager.LoadLevel(name, LoadLevelType.Resource);
                string output = play.Run("frames 2");
                Assert.DoesNotContain("Exception", output);
                Assert.NotEmpty(LevelManager.GetCars());
            }
        }
    }

    [Fact]
    public void EachCampaignLevelIsCompletedByDriving()
    {
        // Failing level numbers are collected instead of asserted one at a time, so a single run
        // names every failing level.
        var failed = Enumerable.Range(1, GameConstants.TOTAL_LEVEL_COUNT).Where(level =>
        {
            string solution = Path.Combine(AppContext.BaseDirectory, "solutions", "level" + level + ".txt");
            using (var play = new Play(debug: true))
            {
                play.Open(level);
                string output = string.Concat(File.ReadAllLines(solution).Select(play.Step));
                var state = GameManager.GetState();
                return output.Contains("Exception") || state.CurrentGameMenu != GameMenu.LevelCompletedDialog || state.currentLevel.GetStarsCount(state.completedSteps) != 3;
            }
        }).ToList();
        Assert.Empty(failed);
    }
}
