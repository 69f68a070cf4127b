// Stand-in for Unity's online services: Social (the leaderboards; signing in succeeds and what would
// go to the service is logged) and Analytics' AnalyticsEvent (each event is logged with its arguments).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class LocalUser
    {
        public bool authenticated { get; private set; }

        /// <summary>
        /// Unity's Social asks the platform's service, which can fail or answer later. This stub
        /// signs in at once and always calls back with true.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: signed in");
            callback(true);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            Authenticate(success => callback(success, "signed in"));
        }
    }

    public static class Social
    {
        public static LocalUser localUser { get; internal set; }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboard shown");
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // Nothing is sent: the score is only logged, and the callback always gets true.
            Debug.Log("Social: score " + score + " reported to " + board);
            callback(true);
        }
    }
}

namespace UnityEngine.Analytics
{
    public class AnalyticsEvent
    {
        static void Log(string name, params object[] arguments)
        {
            Debug.Log("Analytics: " + name + " " + string.Join(" ", arguments.Select(Describe)));
        }

        static string Describe(object argument)
        {
            var data = argument as IDictionary<string, object>;
            if (data != null)
            {
                return string.Join(",", data.Select(pair => pair.Key + "=" + pair.Value));
            }
            return argument == null ? "-" : argument.ToString();
        }

        public static void GameStart()
        {
            Log("GameStart");
        }

        public static void LevelStart(int levelIndex)
        {
            Log("LevelStart", levelIndex);
        }

        public static void LevelComplete(int levelIndex, string levelName, IDictionary<string, object> eventData)
        {
            Log("LevelComplete", levelIndex, levelName, eventData);
        }

        public static void LevelQuit(int levelIndex)
        {
            Log("LevelQuit", levelIndex);
        }
    }
}

namespace UnityEngine.Analytics.Experimental
{
    // The same events under the older namespace.
    public class AnalyticsEvent : UnityEngine.Analytics.AnalyticsEvent
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // No script calls it; LevelManager names the namespace.
    public static class SceneManager
    {
    }
}
