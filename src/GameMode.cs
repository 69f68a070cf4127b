/// <summary>
/// Game modes; Intro is listed first, so it is the default value 0.
/// </summary>
public enum GameMode
{
    Intro,
    SelectGameTypeMode,
    LevelSelector,
    PlayMode,
    PlayWhileEditingMode,
    EditorMode
}
