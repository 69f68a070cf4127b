using UnityEngine;

public class GameConstants
{
    // From a tile's centre to the middle of its sides, where its rails end.
    public const float HEX_CELL_SMALL_RADIUS = 1f;

    // The editor's cells on screen, in herringbone coordinates (x column, z row). New tiles go to the
    // first free cell from column gridTopLeft.x + 1 to gridBottomRight.x and from row gridTopLeft.z + 1
    // down to gridBottomRight.z.
    public static Vector3 gridTopLeft = new Vector3(-11, 0, 7);
    public static Vector3 gridBottomRight = new Vector3(10, 0, -5);

    // Levels in the campaign.
    public const int TOTAL_LEVEL_COUNT = 28;

    public const string LEADERBOARD_INGLENOOK_EASY = "leaderboard_inglenook_easy";
    public const string LEADERBOARD_INGLENOOK_MEDIUM = "leaderboard_inglenook_medium";
    public const string LEADERBOARD_INGLENOOK_HARD = "leaderboard_inglenook_hard";
    public const string LEADERBOARD_TIMESAVER_EASY = "leaderboard_timesaver_easy";
    public const string LEADERBOARD_TIMESAVER_MEDIUM = "leaderboard_timesaver_medium";
    public const string LEADERBOARD_TIMESAVER_HARD = "leaderboard_timesaver_hard";
    public const string LEADERBOARD_TIMESAVER_VERY_HARD = "leaderboard_timesaver_very_hard";

    public const string ADMOB_APP_ID = "admob-app-id";
    public const string ADMOB_BANNER_ID = "admob-interstitial-id";

    public const string ANDROID_PACKAGE_ID = "com.example.shunting";

    // Days from the first start to the rating dialog.
    public const int MARKET_DIALOG_FREQUENCY_DAYS = 3;
}
