/// <summary>
/// The menu or dialog open over the current mode; Root means none is open.
/// </summary>
public enum GameMenu
{
    Root,
    Segments,
    Cars,
    Targets,
    Flora,
    Buildings,
    FileOpenDialog,
    FileSaveDialog,
    EditLevelStarsDialog,
    LevelCompletedDialog,
    TutorialDialog,
    PauseDialog,
    MarketDialog,
    LevelSelectorPage1,
    LevelSelectorPage2
}
