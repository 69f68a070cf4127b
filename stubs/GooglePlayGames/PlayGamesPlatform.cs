// Stand-in for the Google Play Games plugin: activating the platform is logged; Social's stand-in
// serves the leaderboards.
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(GooglePlayGames.BasicApi.PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
            Debug.Log("PlayGames: activated");
        }
    }
}
