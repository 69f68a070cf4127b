/*
 * Static helpers shared by the game. The id and type lookups scan every loaded component of a type
 * with FindObjectsOfType and return the first match or null. There are also physics overlap
 * queries, geometry in the x-z plane on Vector3 values, level folders under the persistent data
 * path, and leaderboard id selection. None of the helpers keeps state between calls.
 */
using GridFramework.Grids;
using System;
using System.IO;
using UnityEngine;
 
/// <summary>
/// General purpose tools that don't derive from any other classes and do not need binding to game objects
/// </summary>
public class GameUtility : MonoBehaviour
{
    // Object lookups
    public static bool HasObjectAtPosition(Vector3 position, GameObject excludeObject)
    {
        // Only objects with SingleCellObjectBehaviour within 0.9 of the point count, and
        // excludeObject is skipped, so an object can test its own cell without blocking itself.
        Collider[] collisions = GetObjectsAtPosition(position, 0.9f);

        if (collisions != null && collisions.Length > 0)
        {
            for (int i = 0; i < collisions.Length; i++)
            {
                GameObject gameObject = collisions[i].gameObject;

                if (gameObject != excludeObject && gameObject.GetComponent<SingleCellObjectBehaviour>() != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static RailSegmentBehaviour GetRailSegmentById(int id)
    {
        RailSegmentBehaviour[] segments = FindObjectsOfType<RailSegmentBehaviour>();
        foreach (RailSegmentBehaviour segment in segments)
        {
            if (segment.GetId() == id)
            {
                return segment;
            }
        }
        return null;

    }

    public static CarBehaviour GetCarById(int id)
    {
        // Only ConcreteCarBehaviour instances and their subclasses are searched, so other car
        // types are never found by id.
        CarBehaviour[] cars = FindObjectsOfType<ConcreteCarBehaviour>();
        foreach (CarBehaviour car in cars)
        {
            if (car.GetId() == id)
            {
                return car;
            }
        }
        return null;
    }

    public static TargetBehaviour GetTargetByType(CarType carType)
    {
        TargetBehaviour[] targets = FindObjectsOfType<TargetBehaviour>();
        foreach (TargetBehaviour target in targets)
        {
            // Disabled targets are skipped. If several enabled targets share a type, whichever
            // FindObjectsOfType lists first is returned.
            if (target.GetCarType() == carType && target.enabled)
            {
                return target;
            }
        }
        return null;
    }

    public static ConcreteCarBehaviour GetCarByType(CarType carType)
    {
        ConcreteCarBehaviour[] cars = FindObjectsOfType<ConcreteCarBehaviour>();
        foreach (ConcreteCarBehaviour car in cars)
        {
            if (car.GetCarType() == carType && car.enabled)
            {
                return car;
            }
        }
        return null;
    }


    public static Collider[] GetObjectsAtPosition(Vector3 position, float searchRadius )
    {
        return Physics.OverlapSphere(position, searchRadius);
    }

    // Vector3 tools
    public static bool V3Equal(Vector3 a, Vector3 b, float precision)
    {
        // Compares the squared distance with precision, so the default of 0.0001 accepts points
        // less than 0.01 apart.
        return Vector3.SqrMagnitude(a - b) < precision;
    }

    public static bool V3Equal(Vector3 a, Vector3 b)
    {
        return V3Equal(a, b, 0.0001f);
    }

    public static float GetAngleBetweenPoints(Vector3 point1, Vector3 point2)
    {
        // Returns radians in the range -π to π, measured in the x-z plane from +x toward +z; y is
        // ignored.
        return Mathf.Atan2(point2.z - point1.z, point2.x - point1.x);
    }

    public static float GetAngleOfPoint(Vector3 point)
    {
        return Mathf.Atan2(point.z, point.x);
    }

    public static Vector3 RotatePoint(Vector3 center, Vector3 point, float angle)
    {
        // Rotates in the x-z plane around center, and the result's y is always 0 because the
        // initializer never sets it. For example, a center at the origin, point (1,0,0) and angle
        // π/2 give about (0,0,1).
        return new Vector3
        {
            x = center.x + ((point.x - center.x) * Mathf.Cos(angle) - (point.z - center.z) * Mathf.Sin(angle)),
            z = center.z + ((point.x - center.x) * Mathf.Sin(angle) + (point.z - center.z) * Mathf.Cos(angle))
        };
    }

    public static float PointLineSide(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        // This is a cross product in the x-z plane: its sign tells which side the point lies on,
        // and zero means it is on the line. For example, the line from (0,0,0) to (1,0,0) and the
        // point (0,0,1) give 0·0 − 1·1 = −1.
        return ((point.x - linePoint1.x) * (linePoint2.z - linePoint1.z) - (point.z - linePoint1.z) * (linePoint2.x - linePoint1.x));
    }

    // IO Utils

    public static String[] GetFileNamesAtPath(String path)
    {
        DirectoryInfo d = new DirectoryInfo(path);
        var fileInfos = d.GetFiles();
        String[] results = new String[fileInfos.Length];
        for (int i = 0; i < fileInfos.Length; i++)
        {
            results[i] = fileInfos[i].Name;
        }
        return results;
    }

    public static void CopyResourceFilesToUser()
    {
        // Each text asset under Resources/Levels is written to the user folder under its asset
        // name. Files already present are left untouched, so user copies are not overwritten.
        TextAsset[] resourceFiles = Resources.LoadAll<TextAsset>("Levels/");
        DirectoryInfo userLevelsDirInfo = new DirectoryInfo(GetUserLevelsDir());

        for (int k = 0; k < resourceFiles.Length; k++)
        {
            TextAsset resource = resourceFiles[k];
            String fileName = resource.name;
            String targetFile = Path.Combine(userLevelsDirInfo.FullName, fileName);
            if (File.Exists(targetFile) == false)
            {
                File.WriteAllBytes(targetFile, resource.bytes);
            }
        }
    }

    public static String GetUserLevelsDir()
    {
        // The user folder is created on first request, while the DLC path is returned without
        // being created.
        String levelsPath = Path.Combine(Application.persistentDataPath, "userLevels");
        if (!Directory.Exists(levelsPath))
        {
            Directory.CreateDirectory(levelsPath);
        }
        return levelsPath;
    }

    public static String GetDLCLevelsDir()
    {
        String levelsPath = Path.Combine(Application.persistentDataPath, "dlcLevels");
        return levelsPath;
    }

    public static String getLeaderboardId(GameType type, LevelComplexity complexity)
    {
        // Any game type other than InglenookSidings maps to the Timesaver boards. VeryHard always
        // maps to the Timesaver board, and an unlisted complexity gives null.
        switch (complexity)
        {

            case LevelComplexity.Easy:
                return type == GameType.InglenookSidings ? GameConstants.LEADERBOARD_INGLENOOK_EASY : GameConstants.LEADERBOARD_TIMESAVER_EASY;
            case LevelComplexity.Medium:
                return type == GameType.InglenookSidings ? GameConstants.LEADERBOARD_INGLENOOK_MEDIUM : GameConstants.LEADERBOARD_TIMESAVER_MEDIUM;
            case LevelComplexity.Hard:
                return type == GameType.InglenookSidings ? GameConstants.LEADERBOARD_INGLENOOK_HARD : GameConstants.LEADERBOARD_TIMESAVER_HARD;
            case LevelComplexity.VeryHard:
                return GameConstants.LEADERBOARD_TIMESAVER_VERY_HARD;
            default:
                return null;

        }
    }


}
