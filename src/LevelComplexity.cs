/// <summary>
/// Level grades, from Easy with value 0 up to VeryHard with value 3.
/// </summary>
public enum LevelComplexity
{
    Easy,
    Medium,
    Hard,
    VeryHard
}
