using Xunit;

public class JobTests
{
    [Fact]
    public void PlayingALevelDrivesTheLocoToItsPlatform()
    {
        using (var play = new Play())
        {
            play.Run("press Play", "press Play", "press 1", "press closeButtonStyle", "hold throttle", "frames 1", "move 0 40", "frames 150");
            Assert.Equal(GameMenu.LevelCompletedDialog, GameManager.GetState().CurrentGameMenu);
        }
    }
}
