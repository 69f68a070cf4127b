using UnityEngine;

/**
 * Statické informácie o aktuálnom builde.
 */
public class BuildConfig
{
    // Je tento build prostrediu určený na debugovanie?
    public static bool IsDebug()
    {
        return Debug.isDebugBuild;
    }

    public static bool AdsEnabled()
    {
        // Ads are shown only on Android builds that aren't debug builds.
        return IsAndroid() && !IsDebug();
    }

    public static bool LeadersEnabled()
    {
        return IsAndroid();
    }

    public static bool IsAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }
    
    public static bool EditorEnabled()
    {
        // The editor is available only in debug builds.
        return IsDebug();
    }
}
