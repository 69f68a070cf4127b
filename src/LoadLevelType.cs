/// <summary>
/// Where a level file is read from: the bundled Resources (also called Standart) or the user's levels.
/// </summary>
public enum LoadLevelType
{
    Resource,
    Standart = Resource,
    User
}
