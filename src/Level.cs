/// <summary>
/// A level record scored by step count, where fewer steps earn more stars and the thresholds
/// default to 50 and 100.
/// </summary>
public class Level
{
    public static int INGLENOOKSIDINGS_ID = 1024;
    public static int TIMESAVER_ID = 1025;
    public static int INTRO_ID = 1026;

    public string name;
    public int id;    
    public int twoStarsSteps = 100;
    public int threeStarsSteps = 50;
    public LevelComplexity levelComplexity;

    /// <summary>
    /// With the defaults, 50 steps gives 3 stars, 51 to 100 gives 2, and 101 or more gives 1.
    /// </summary>
    public int GetStarsCount(int completedSteps)
    {
        if (completedSteps <= threeStarsSteps)
        {
            return 3;
        }
        else if (completedSteps <= twoStarsSteps)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }
}
