/// <summary>
/// Where a level file is read from: the bundled Resources or the user's levels.
/// </summary>
public enum LoadLevelType
{
    Resource,
    User
}
