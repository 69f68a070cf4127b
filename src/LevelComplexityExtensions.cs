/// <summary>
/// Maps each level complexity to its display string, its neighbours in a wrap-around cycle and two
/// per-mode counts, with a fallback for values not listed.
/// </summary>
public static class LevelComplexityExtensions
{
    public static string ToLocalizedString(this LevelComplexity me)
    {
        switch (me)
        {
            case LevelComplexity.Easy:
                return Strings.Get(Strings.Easy);
            // Medium is shown with the Normal label. An unlisted value returns the literal
            // "undefined", which is not localized.
            case LevelComplexity.Medium:
                return Strings.Get(Strings.Normal);
            case LevelComplexity.Hard:
                return Strings.Get(Strings.Hard);
            case LevelComplexity.VeryHard:
                return Strings.Get(Strings.VeryHard);
            default:
                return "undefined";
        }
    }
    
    public static LevelComplexity GetPreviousComplexity(this LevelComplexity me) {        
        // Stepping back from Easy wraps to VeryHard, and GetNextComplexity wraps VeryHard to Easy,
        // so repeated steps cycle through all four. Unlisted values fall back to Easy here and to
        // VeryHard in GetNextComplexity.
        switch (me)
        {
            case LevelComplexity.Easy:
                return LevelComplexity.VeryHard;
            case LevelComplexity.Medium:
                return LevelComplexity.Easy;            
            case LevelComplexity.Hard:
                return LevelComplexity.Medium;
            case LevelComplexity.VeryHard:
                return LevelComplexity.Hard;
            default:
                return LevelComplexity.Easy;
        }
    }

    public static LevelComplexity GetNextComplexity(this LevelComplexity me)
    {
        switch (me)
        {
            case LevelComplexity.Easy:
                return LevelComplexity.Medium;
            case LevelComplexity.Medium:
                return LevelComplexity.Hard;
            case LevelComplexity.Hard:
                return LevelComplexity.VeryHard;
            case LevelComplexity.VeryHard:
                return LevelComplexity.Easy;
            default:
                return LevelComplexity.VeryHard;
        }
    }

    public static int GetTimesaverCarsToRemove(this LevelComplexity me)
    {
        // Timesaver removes two cars on Easy, one on Medium, and none on Hard, VeryHard or
        // unlisted values.
        switch (me)
        {
            case LevelComplexity.Easy:
                return 2;
            case LevelComplexity.Medium:
                return 1;
            case LevelComplexity.Hard:                
            case LevelComplexity.VeryHard:
            default:
                return 0;
        }
    }

    public static int GetInglenooksTargetsCount(this LevelComplexity me)
    {
        // Inglenook uses 3, 4 and 5 targets. VeryHard has no case of its own and falls to the
        // default of 5.
        switch (me)
        {
            case LevelComplexity.Easy:
                return 3;
            case LevelComplexity.Medium:
                return 4;
            case LevelComplexity.Hard:
            default:
                return 5;
        }
    }
}
