/// <summary>
/// Game kinds; Campaing is listed first, so it is the default value 0.
/// </summary>
public enum GameType
{
    Campaing,
    InglenookSidings,
    Timesaver
}
