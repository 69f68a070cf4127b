/*
 * Describes decorative scenery objects. Start freezes them outside the editor, and static lookups
 * map a StaticObjectType to a prefab name, a terrain prototype index and a terrain scale.
 */
using UnityEngine;

public class StaticGameObjectBahaviour : BaseGameObjectBehaviuor
{
    public StaticObjectType staticObjectType;

    /// <summary>
    /// Hides the base Start with new. Outside editor mode the object loses its BoxCollider, so
    /// physics and raycasts no longer hit it, and it is marked static.
    /// </summary>
    public new void Start ()
    {
        // block for existing, not editor play mode
        if (GameManager.GetState().CurrentGameMode != GameMode.EditorMode)
        {
            Destroy(gameObject.GetComponent<BoxCollider>());
            gameObject.isStatic = true;
        }
    }

    // Common

    public static string GetPrefabName(StaticObjectType type)
    {
        // Maps each type to a prefab name. Any type not listed falls back to the Tree1 name.
        switch (type)
        {
            case StaticObjectType.Tree1: return "fir-01";
            case StaticObjectType.Tree2: return "fir-02";
            case StaticObjectType.Tree3: return "oak-01";
            case StaticObjectType.Tree4: return "oak-02";
            case StaticObjectType.Bush1: return "bush-01";
            case StaticObjectType.Bush2: return "bush-02";
            case StaticObjectType.Grass1: return "grass-01";
            case StaticObjectType.Grass2: return "grass-03";
            // Warehouse
            case StaticObjectType.Warehouse1: return "ware1_2";
            case StaticObjectType.Warehouse2: return "ware1_3";
            case StaticObjectType.Warehouse3: return "ware2_3";
            // Factory
            case StaticObjectType.Factory1: return "ware2_2";
            case StaticObjectType.Factory2: return "ware3_3";
            case StaticObjectType.FactoryTube: return "ware3_5";
            // Road
            case StaticObjectType.RoadAsphaltStraight: return "road_asphalt_straight";
            case StaticObjectType.RoadAsphaltCurved: return "road_asphalt_curved";
            case StaticObjectType.RoadCountryStraight: return "road_country_straight";
            case StaticObjectType.RoadCountryCurved: return "road_country_curved";
            case StaticObjectType.RoadCountryStraight2: return "road_country_straight_2";
            case StaticObjectType.RoadCountryCurved2: return "road_country_curved_2";
            case StaticObjectType.RoadCountryStraight3: return "road_country_straight_3";
            case StaticObjectType.RoadCountryCurved3: return "road_country_curved_3";
            // Animals
            case StaticObjectType.Cow: return "Cow_00";
            case StaticObjectType.Deer: return "Deer_01";
            case StaticObjectType.Horse: return "Horse_00";
            case StaticObjectType.Pig: return "Pig_00";
            case StaticObjectType.Bear: return "brownBear";
            case StaticObjectType.Bull: return "Bull_01";
            case StaticObjectType.Sheep: return "sheep_00";
            case StaticObjectType.Wolf: return "Wolf_00";
            case StaticObjectType.Fox: return "Fox_00";
            case StaticObjectType.House1: return "country_house_01";
            case StaticObjectType.House2: return "country_house_02a";
            case StaticObjectType.House3: return "country_house_02b";
            case StaticObjectType.House4: return "house006";
            case StaticObjectType.House5: return "house007";
            case StaticObjectType.House6: return "house008";
            case StaticObjectType.House7: return "house009";
            case StaticObjectType.House8: return "house010";
            default: return "fir-01";
        }
    }
    public static bool IsTerrainObject(StaticObjectType type)
    {
	    // No type counts as a terrain object, whatever the argument.
	    return false;
    }

    public static int GetTerrainPrototype(StaticObjectType type)
    {
        // Gives indices 0 to 7 for the vegetation types: trees first, then grass, then bushes. Any
        // other type returns 0, the same index as Tree1.
        switch (type)
        {
            case StaticObjectType.Tree1: return 0;
		    case StaticObjectType.Tree2: return 1;
            case StaticObjectType.Tree3: return 2;
            case StaticObjectType.Tree4: return 3;
            case StaticObjectType.Grass1: return 4;
            case StaticObjectType.Grass2: return 5;
            case StaticObjectType.Bush1: return 6;
            case StaticObjectType.Bush2: return 7;
            default: return 0;
        }
    }
    public static float GetTerrainScale(StaticObjectType type)
    {
        // Per-type scale for vegetation; every other type gets 0.
        switch (type)
        {
            case StaticObjectType.Tree1: return 0.55f;
            case StaticObjectType.Tree2: return 0.2f;
            case StaticObjectType.Tree3: return 0.2f;
            case StaticObjectType.Tree4: return 0.1f;

            case StaticObjectType.Grass1: return 0.4f;
            case StaticObjectType.Grass2: return 0.4f;

            case StaticObjectType.Bush1: return 0.25f;
            case StaticObjectType.Bush2: return 0.13f;
            default: return 0;
        }
    }
    public static bool IsSupportStaticBatching(StaticObjectType type)
    {
        // No type supports static batching, whatever the argument.
        return false;
    }
}
