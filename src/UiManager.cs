/*
 * Builds the editor's button bar on the scene's UI canvas from the mode, open menu and selected
 * object held in GameManager's state. Refresh first deactivates every direct child of the canvas,
 * then re-enables only the buttons the current state needs. ShowButton reuses a canvas child with
 * the same name, or else creates one from a prefab and sets its label, grid cell, click handler
 * and corner anchoring. The click handlers change that shared state: the open menu, the selected
 * object, the game mode. Some also create objects from Resources prefabs. The bar only changes
 * when Refresh runs, and Refresh expects Start to have found a canvas first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    /// <summary>
    /// Which screen corner a button is measured from; ApplyGravity sets the anchors and flips the
    /// offset signs. None leaves the prefab's anchoring and offset untouched.
    /// </summary>
    enum Gravity
    {
        None,
        TopLeft,
        TopRight
    }

    /// <summary>
    /// Grid geometry in canvas units, used by GetEditorButtonPosition. Each cell is 170 wide and
    /// tall, with an 8-unit gap before each cell.
    /// </summary>
    private const int EditorButtonSize = 170;
    private const int EditorButtonMargin = 8;

    /// <summary>
    /// Each constant becomes a button GameObject's name and is its lookup key in FindUiElement. Two
    /// buttons that share a name would share one instance, so each value must stay unique.
    /// </summary>
    private const string EditorSegments = "editor_segments";
    private const string EditorSegmentsStraight = "editor_segments_straight";
    private const string EditorSegmentsCurved = "editor_segments_curved";
    private const string EditorSegmentsInnerSwitch = "editor_segments_inner_switch";
    private const string EditorSegmentsOuterSwitch = "editor_segments_outer_switch";
    private const string EditorSegmentsThreeSwitches = "editor_segments_three_switches";

    private const string EditorCars = "editor_cars";
    private const string EditorCarsWood = "editor_cars_wood";
    private const string EditorCarsHopper = "editor_cars_hopper";
    private const string EditorCarsTank = "editor_cars_tank";
    private const string EditorCarsOpen = "editor_cars_open";
    private const string EditorCarsLoco = "editor_cars_loco";
    private const string EditorCarsFridge = "editor_cars_fridge";
    private const string EditorCarsHalf = "editor_cars_half";
    private const string EditorCarsPlatform = "editor_cars_platform";
    private const string EditorCarsPass = "editor_cars_pass";
    private const string EditorCarsLoco2 = "editor_cars_loco2";

    private const string EditorTargets = "editor_targets";
    private const string EditorTargetsWood = "editor_targets_wood";
    private const string EditorTargetsHopper = "editor_targets_hopper";
    private const string EditorTargetsTank = "editor_targets_tank";
    private const string EditorTargetsOpen = "editor_targets_open";
    private const string EditorTargetsLoco = "editor_targets_loco";
    private const string EditorTargetsFridge = "editor_targets_fridge";
    private const string EditorTargetsHalf = "editor_targets_half";
    private const string EditorTargetsPlatform = "editor_targets_platform";
    private const string EditorTargetsPass = "editor_targets_pass";
    private const string EditorTargetsLoco2 = "editor_targets_loco2";

    private const string EditorFlora = "editor_flora";
    private const string EditorFloraTree1 = "editor_flora_tree_1";
    private const string EditorFloraTree2 = "editor_flora_tree_2";
    private const string EditorFloraTree3 = "editor_flora_tree_3";
    private const string EditorFloraTree4 = "editor_flora_tree_4";
    private const string EditorFloraBush1 = "editor_flora_bush_1";
    private const string EditorFloraBush2 = "editor_flora_bush_2";
    private const string EditorFloraGrass1 = "editor_flora_grass_1";
    private const string EditorFloraGrass2 = "editor_flora_grass_2";
    private const string EditorFloraCow = "editor_flora_cow";
    private const string EditorFloraDeer = "editor_flora_deer";
    private const string EditorFloraHorse = "editor_flora_horse";
    private const string EditorFloraPig = "editor_flora_pig";
    private const string EditorFloraBear = "editor_flora_bear";
    private const string EditorFloraBull = "editor_flora_bull";
    private const string EditorFloraSheep = "editor_flora_sheep";
    private const string EditorFloraWolf = "editor_flora_wolf";
    private const string EditorFloraFox = "editor_flora_fox";


    private const string EditorEnvironment = "editor_environment";
    private const string EditorEnvironmentWarehouse1 = "editor_environment_warehouse_1";
    private const string EditorEnvironmentWarehouse2 = "editor_environment_warehouse_2";
    private const string EditorEnvironmentWarehouse3 = "editor_environment_warehouse_3";
    private const string EditorEnvironmentFactory1 = "editor_environment_factory_1";
    private const string EditorEnvironmentFactory2 = "editor_environment_factory_2";
    private const string EditorEnvironmentFactoryTube = "editor_environment_factory_tube";
    private const string EditorEnvironmentRoadAsphaltStraight = "editor_environment_road_asphalt_straight";
    private const string EditorEnvironmentRoadAsphaltCurved = "editor_environment_road_asphalt_curved";
    private const string EditorEnvironmentRoadCountryStraight = "editor_environment_road_country_straight";
    private const string EditorEnvironmentRoadCountryCurved = "editor_environment_road_country_curved";
    private const string EditorEnvironmentRoadCountryStraight2 = "editor_environment_road_country_straight2";
    private const string EditorEnvironmentRoadCountryCurved2 = "editor_environment_road_country_curved2";
    private const string EditorEnvironmentRoadCountryStraight3 = "editor_environment_road_country_straight3";
    private const string EditorEnvironmentRoadCountryCurved3 = "editor_environment_road_country_curved3";
    private const string EditorEnvironmentHouse1 = "editor_environment_house_1";
    private const string EditorEnvironmentHouse2 = "editor_environment_house_2";
    private const string EditorEnvironmentHouse3 = "editor_environment_house_3";
    private const string EditorEnvironmentHouse4 = "editor_environment_house_4";
    private const string EditorEnvironmentHouse5 = "editor_environment_house_5";
    private const string EditorEnvironmentHouse6 = "editor_environment_house_6";
    private const string EditorEnvironmentHouse7 = "editor_environment_house_7";
    private const string EditorEnvironmentHouse8 = "editor_environment_house_8";

    /// <summary>
    /// Selection tools and the file and play buttons; lock and unlock have separate names so each
    /// keeps its own label.
    /// </summary>
    private const string EditorRotateCw = "editor_rotate_cw";
    private const string EditorRotateCCw = "editor_rotate_ccw";
    private const string EditorDelete = "editor_delete";
    private const string EditorLock = "editor_lock";
    private const string EditorUnlock = "editor_unlock";
    private const string EditorSwitch = "editor_switch";
    private const string EditorPlay = "editor_play";
    private const string EditorSave = "editor_save";
    private const string EditorLoad = "editor_load";
    private const string EditorStars = "editor_stars";

    /// <summary>
    /// Name of the only button shown in play-while-editing mode, placed in the same top-right cell
    /// as PL.
    /// </summary>
    private const string EditorEdit = "editor_edit";

    /// <summary>
    /// Set once in Start and read by every show and hide path; null if the scene has no Canvas.
    /// </summary>
    private Canvas _canvas;


    // Use this for initialization
    private void Start()
    {
        _canvas = FindObjectOfType<Canvas>();
    }

    /// <summary>
    /// Rebuilds the visible bar from the current state. Nothing calls it here except the delete and
    /// lock handlers, so other state changes only appear once something else calls it. In any mode
    /// other than the two checked below, every canvas child stays hidden.
    /// </summary>
    public void Refresh()
    {
        var gameMode = GameManager.GetState().CurrentGameMode;
        var gameMenu = GameManager.GetState().CurrentGameMenu;
        
        // Hiding everything first means a button not re-shown below disappears. For example, the
        // rotate tools vanish once a submenu opens.
        HideCurrentUi();

        if(gameMode == GameMode.EditorMode)
        {
            ShowEditorUi();
            
            // Only one submenu is drawn per refresh. That is why the flora and buildings submenus
            // can reuse the same grid rows. Root and the dialog menus match no case and show only
            // the main bar.
            switch (gameMenu)
            {
                case GameMenu.Segments:
                    ShowEditorSegmentsUi();
                    break;
                case GameMenu.Cars:
                    ShowEditorCarsUi();
                    break;
                case GameMenu.Targets:
                    ShowEditorTargetsUi();
                    break;
                case GameMenu.Flora:
                    ShowEditorFloraUi();
                    break;
                case GameMenu.Buildings:
                    ShowEditorEnvironmentUi();
                    break;
            }
        }
        else if (gameMode == GameMode.PlayWhileEditingMode)
        {
            ShowPlayWhileEditUi();
        }

    }

    /// <summary>
    /// Deactivates every direct child of the canvas, including children that ShowButton did not
    /// create. The objects are kept, so ShowButton can re-enable them later without instantiating
    /// again.
    /// </summary>
    private void HideCurrentUi()
    {
        // Covers a Refresh that runs before Start, or a scene with no canvas.
        if (_canvas == null)
        {
            return;
        }

        var childCount = _canvas.transform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            _canvas.transform.GetChild(i).gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Linear search of the canvas's direct children by exact name. Inactive children are found
    /// too, which is what lets hidden buttons be reused. Returns the first match, or null when
    /// there is none.
    /// </summary>
    private GameObject FindUiElement(string elementName)
    {
        var childCount = _canvas.transform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            var child = _canvas.transform.GetChild(i).gameObject;
            if (child.name == elementName)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Lays out the main editor bar. The left column holds the five submenu toggles in rows 0 to 4.
    /// The right column, anchored top-right, holds play, save, load and stars.
    /// </summary>
    private void ShowEditorUi()
    {
        ShowButton(EditorSegments, "UIEditorButtonTopLeft", "SG", GetEditorButtonPosition(0, 0), Gravity.TopLeft, () => OnEditorMenuClick(GameMenu.Segments));
        ShowButton(EditorCars, "UIEditorButtonTopLeft", "CR", GetEditorButtonPosition(0, 1), Gravity.TopLeft, () => OnEditorMenuClick(GameMenu.Cars));
        ShowButton(EditorTargets, "UIEditorButtonTopLeft", "TR", GetEditorButtonPosition(0, 2), Gravity.TopLeft, () => OnEditorMenuClick(GameMenu.Targets));
        ShowButton(EditorFlora, "UIEditorButtonTopLeft", "FL", GetEditorButtonPosition(0, 3), Gravity.TopLeft, () => OnEditorMenuClick(GameMenu.Flora));
        ShowButton(EditorEnvironment, "UIEditorButtonTopLeft", "ENV", GetEditorButtonPosition(0, 4), Gravity.TopLeft, () => OnEditorMenuClick(GameMenu.Buildings));

        // The lock check further down reads BaseGameObjectBehaviuor directly, so any selected
        // object is expected to carry that component.
        var editorObject = GameManager.GetState().CurrentEditorObject;
        // The selection tools appear only while an object is selected and no submenu is open, in
        // the cells beside SG that the segments submenu uses when it is open.
        if (editorObject != null)
        {
            if (GameManager.GetState().CurrentGameMenu == GameMenu.Root)
            {
                ShowButton(EditorRotateCw, "UIEditorButtonTopLeft", "->", GetEditorButtonPosition(1, 0), Gravity.TopLeft, OnEditorRotateCw);
                ShowButton(EditorRotateCCw, "UIEditorButtonTopLeft", "<-", GetEditorButtonPosition(2, 0), Gravity.TopLeft, OnEditorRotateCCW);
                ShowButton(EditorDelete, "UIEditorButtonTopLeft", "DEL", GetEditorButtonPosition(3, 0), Gravity.TopLeft, OnEditorDelete);
                // One of two differently named buttons is shown, so the label matches the current
                // lock state. Both call the same toggle handler.
                if (editorObject.GetComponent<BaseGameObjectBehaviuor>().IsLocked)
                {
                    ShowButton(EditorUnlock, "UIEditorButtonTopLeft", "UNL", GetEditorButtonPosition(4, 0), Gravity.TopLeft, onEditorLockUnlock);
                }
                else
                {
                    ShowButton(EditorLock, "UIEditorButtonTopLeft", "LCK", GetEditorButtonPosition(4, 0), Gravity.TopLeft, onEditorLockUnlock);
                }

                // Only rail segments can get the switch button. For other objects GetComponent
                // finds nothing and this block is skipped.
                var railSegment = editorObject.GetComponent<RailSegmentBehaviour>();
                if (railSegment != null)
                {
                    var segmentType = railSegment.GetSegmentType();
                    // Straight and curved segments have nothing to switch. Any other segment type
                    // gets SW in cell (5,0), for example the inner, outer and three-way switches
                    // offered in the segments submenu.
                    if (segmentType != RailSegmenType.Curved && segmentType != RailSegmenType.Straight)
                    {
                        ShowButton(EditorSwitch, "UIEditorButtonTopLeft", "SW", GetEditorButtonPosition(5, 0), Gravity.TopLeft, OnEditorSwitch);
                    }
                }
            }
        }

        // These use the TopLeft prefab as well; Gravity.TopRight re-anchors them. Cell (0,1)
        // becomes offset (-8,-186) from the top-right corner.
        ShowButton(EditorPlay, "UIEditorButtonTopLeft", "PL", GetEditorButtonPosition(0, 0), Gravity.TopRight, OnEditorPlayClick);
        ShowButton(EditorSave, "UIEditorButtonTopLeft", "SV", GetEditorButtonPosition(0, 1), Gravity.TopRight, OnEditorSaveClick);
        ShowButton(EditorLoad, "UIEditorButtonTopLeft", "LD", GetEditorButtonPosition(0, 2), Gravity.TopRight, OnEditorLoadClick);
        ShowButton(EditorStars, "UIEditorButtonTopLeft", "ST", GetEditorButtonPosition(0, 3), Gravity.TopRight, OnEditorStarsClick);
    }


    /// <summary>
    /// In play-while-editing mode only ED is shown; everything else stays hidden from
    /// HideCurrentUi.
    /// </summary>
    private void ShowPlayWhileEditUi()
    {
        ShowButton(EditorEdit, "UIEditorButtonTopLeft", "ED", GetEditorButtonPosition(0, 0), Gravity.TopRight, OnEditorEditClick);
    }



    /// <summary>
    /// Each button's cell sits to the right of its menu toggle's row, so segment kinds fill row 0
    /// from column 1. Each click calls OnEditorSegmentClick with the kind it stands for.
    /// </summary>
    private void ShowEditorSegmentsUi()
    {
        ShowButton(EditorSegmentsStraight, "UIEditorButtonTopLeft", "SR", GetEditorButtonPosition(1, 0), Gravity.TopLeft, () => OnEditorSegmentClick(RailSegmenType.Straight));
        ShowButton(EditorSegmentsCurved, "UIEditorButtonTopLeft", "CR", GetEditorButtonPosition(2, 0), Gravity.TopLeft, () => OnEditorSegmentClick(RailSegmenType.Curved));
        ShowButton(EditorSegmentsInnerSwitch, "UIEditorButtonTopLeft", "IS", GetEditorButtonPosition(3, 0), Gravity.TopLeft, () => OnEditorSegmentClick(RailSegmenType.InnerSwitch));
        ShowButton(EditorSegmentsOuterSwitch, "UIEditorButtonTopLeft", "OS", GetEditorButtonPosition(4, 0), Gravity.TopLeft, () => OnEditorSegmentClick(RailSegmenType.OuterSwitch));
        ShowButton(EditorSegmentsThreeSwitches, "UIEditorButtonTopLeft", "TS", GetEditorButtonPosition(5, 0), Gravity.TopLeft, () => OnEditorSegmentClick(RailSegmenType.ThreeSwitches));
    }

    /// <summary>
    /// Car kinds fill row 1, level with CR, columns 1 to 10. Target kinds below use the same
    /// CarType values in row 2.
    /// </summary>
    private void ShowEditorCarsUi()
    {
        ShowButton(EditorCarsWood, "UIEditorButtonTopLeft", "CW", GetEditorButtonPosition(1, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Wood));
        ShowButton(EditorCarsHopper, "UIEditorButtonTopLeft", "CH", GetEditorButtonPosition(2, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Hopper));
        ShowButton(EditorCarsTank, "UIEditorButtonTopLeft", "CT", GetEditorButtonPosition(3, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Tank));
        ShowButton(EditorCarsOpen, "UIEditorButtonTopLeft", "CO", GetEditorButtonPosition(4, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Open));
        ShowButton(EditorCarsLoco, "UIEditorButtonTopLeft", "CL", GetEditorButtonPosition(5, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Loco));
        ShowButton(EditorCarsFridge, "UIEditorButtonTopLeft", "CF", GetEditorButtonPosition(6, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Fridge));
        ShowButton(EditorCarsHalf, "UIEditorButtonTopLeft", "CHF", GetEditorButtonPosition(7, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Half));
        ShowButton(EditorCarsPlatform, "UIEditorButtonTopLeft", "CP", GetEditorButtonPosition(8, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Platform));
        ShowButton(EditorCarsPass, "UIEditorButtonTopLeft", "CPS", GetEditorButtonPosition(9, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Pass));
        ShowButton(EditorCarsLoco2, "UIEditorButtonTopLeft", "CL2", GetEditorButtonPosition(10, 1), Gravity.TopLeft, () => OnEditorCarClick(CarType.Loco2));
    }

    private void ShowEditorTargetsUi()
    {
        ShowButton(EditorTargetsWood, "UIEditorButtonTopLeft", "TW", GetEditorButtonPosition(1, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Wood));
        ShowButton(EditorTargetsHopper, "UIEditorButtonTopLeft", "TH", GetEditorButtonPosition(2, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Hopper));
        ShowButton(EditorTargetsTank, "UIEditorButtonTopLeft", "TT", GetEditorButtonPosition(3, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Tank));
        ShowButton(EditorTargetsOpen, "UIEditorButtonTopLeft", "TO", GetEditorButtonPosition(4, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Open));
        ShowButton(EditorTargetsLoco, "UIEditorButtonTopLeft", "TL", GetEditorButtonPosition(5, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Loco));
        ShowButton(EditorTargetsFridge, "UIEditorButtonTopLeft", "TF", GetEditorButtonPosition(6, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Fridge));
        ShowButton(EditorTargetsHalf, "UIEditorButtonTopLeft", "THF", GetEditorButtonPosition(7, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Half));
        ShowButton(EditorTargetsPlatform, "UIEditorButtonTopLeft", "TP", GetEditorButtonPosition(8, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Platform));
        ShowButton(EditorTargetsPass, "UIEditorButtonTopLeft", "TPS", GetEditorButtonPosition(9, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Pass));
        ShowButton(EditorTargetsLoco2, "UIEditorButtonTopLeft", "TL2", GetEditorButtonPosition(10, 2), Gravity.TopLeft, () => OnEditorTargetClick(CarType.Loco2));
    }

    /// <summary>
    /// Plants fill row 3 beside FL. Animals continue on row 4, which has no menu toggle of its own.
    /// </summary>
    private void ShowEditorFloraUi()
    {
        ShowButton(EditorFloraTree1, "UIEditorButtonTopLeft", "T1", GetEditorButtonPosition(1, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Tree1));
        ShowButton(EditorFloraTree2, "UIEditorButtonTopLeft", "T2", GetEditorButtonPosition(2, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Tree2));
        ShowButton(EditorFloraTree3, "UIEditorButtonTopLeft", "T3", GetEditorButtonPosition(3, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Tree3));
        ShowButton(EditorFloraTree4, "UIEditorButtonTopLeft", "T4", GetEditorButtonPosition(4, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Tree4));
        ShowButton(EditorFloraGrass1, "UIEditorButtonTopLeft", "G1", GetEditorButtonPosition(5, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Grass1));
        ShowButton(EditorFloraGrass2, "UIEditorButtonTopLeft", "G2", GetEditorButtonPosition(6, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Grass2));
        ShowButton(EditorFloraBush1, "UIEditorButtonTopLeft", "B1", GetEditorButtonPosition(7, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Bush1));
        ShowButton(EditorFloraBush2, "UIEditorButtonTopLeft", "B2", GetEditorButtonPosition(8, 3), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Bush2));

        // Row 4 is also used by the buildings submenu. The two never appear together because
        // Refresh draws only one submenu.
        ShowButton(EditorFloraCow, "UIEditorButtonTopLeft", "CW", GetEditorButtonPosition(1, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Cow));
        ShowButton(EditorFloraDeer, "UIEditorButtonTopLeft", "DR", GetEditorButtonPosition(2, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Deer));
        ShowButton(EditorFloraHorse, "UIEditorButtonTopLeft", "HR", GetEditorButtonPosition(3, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Horse));
        ShowButton(EditorFloraPig, "UIEditorButtonTopLeft", "PG", GetEditorButtonPosition(4, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Pig));
        ShowButton(EditorFloraBear, "UIEditorButtonTopLeft", "BR", GetEditorButtonPosition(5, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Bear));
        ShowButton(EditorFloraBull, "UIEditorButtonTopLeft", "BL", GetEditorButtonPosition(6, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Bull));
        ShowButton(EditorFloraSheep, "UIEditorButtonTopLeft", "SH", GetEditorButtonPosition(7, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Sheep));
        ShowButton(EditorFloraWolf, "UIEditorButtonTopLeft", "WF", GetEditorButtonPosition(8, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Wolf));
        ShowButton(EditorFloraFox, "UIEditorButtonTopLeft", "FX", GetEditorButtonPosition(9, 4), Gravity.TopLeft, () => OnEditorFloraClick(StaticObjectType.Fox));
    }


    /// <summary>
    /// Buildings start on row 4, level with ENV. Roads and houses spill onto rows 5 and 6 below it.
    /// </summary>
    private void ShowEditorEnvironmentUi()
    {
        ShowButton(EditorEnvironmentWarehouse1, "UIEditorButtonTopLeft", "W1", GetEditorButtonPosition(1, 4), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.Warehouse1));
        ShowButton(EditorEnvironmentWarehouse2, "UIEditorButtonTopLeft", "W2", GetEditorButtonPosition(2, 4), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.Warehouse2));
        ShowButton(EditorEnvironmentWarehouse3, "UIEditorButtonTopLeft", "W3", GetEditorButtonPosition(3, 4), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.Warehouse3));
        ShowButton(EditorEnvironmentFactory1, "UIEditorButtonTopLeft", "F1", GetEditorButtonPosition(4, 4), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.Factory1));
        ShowButton(EditorEnvironmentFactory2, "UIEditorButtonTopLeft", "F2", GetEditorButtonPosition(5, 4), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.Factory2));
        ShowButton(EditorEnvironmentFactoryTube, "UIEditorButtonTopLeft", "FT", GetEditorButtonPosition(6, 4), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.FactoryTube));

        ShowButton(EditorEnvironmentRoadAsphaltStraight, "UIEditorButtonTopLeft", "RAS", GetEditorButtonPosition(1, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadAsphaltStraight));
        ShowButton(EditorEnvironmentRoadAsphaltCurved, "UIEditorButtonTopLeft", "RAC", GetEditorButtonPosition(2, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadAsphaltCurved));
        ShowButton(EditorEnvironmentRoadCountryStraight, "UIEditorButtonTopLeft", "RCS", GetEditorButtonPosition(3, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadCountryStraight));
        ShowButton(EditorEnvironmentRoadCountryCurved, "UIEditorButtonTopLeft", "RCC", GetEditorButtonPosition(4, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadCountryCurved));
        ShowButton(EditorEnvironmentRoadCountryStraight2, "UIEditorButtonTopLeft", "RCS2", GetEditorButtonPosition(5, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadCountryStraight2));
        ShowButton(EditorEnvironmentRoadCountryCurved2, "UIEditorButtonTopLeft", "RCC2", GetEditorButtonPosition(6, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadCountryCurved2));
        ShowButton(EditorEnvironmentRoadCountryStraight3, "UIEditorButtonTopLeft", "RCS3", GetEditorButtonPosition(7, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadCountryStraight3));
        ShowButton(EditorEnvironmentRoadCountryCurved3, "UIEditorButtonTopLeft", "RCC3", GetEditorButtonPosition(8, 5), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.RoadCountryCurved3));

        ShowButton(EditorEnvironmentHouse1, "UIEditorButtonTopLeft", "H1", GetEditorButtonPosition(1, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House1));
        ShowButton(EditorEnvironmentHouse2, "UIEditorButtonTopLeft", "H2", GetEditorButtonPosition(2, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House2));
        ShowButton(EditorEnvironmentHouse3, "UIEditorButtonTopLeft", "H3", GetEditorButtonPosition(3, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House3));
        ShowButton(EditorEnvironmentHouse4, "UIEditorButtonTopLeft", "H4", GetEditorButtonPosition(4, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House4));
        ShowButton(EditorEnvironmentHouse5, "UIEditorButtonTopLeft", "H5", GetEditorButtonPosition(5, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House5));
        ShowButton(EditorEnvironmentHouse6, "UIEditorButtonTopLeft", "H6", GetEditorButtonPosition(6, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House6));
        ShowButton(EditorEnvironmentHouse7, "UIEditorButtonTopLeft", "H7", GetEditorButtonPosition(7, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House7));
        ShowButton(EditorEnvironmentHouse8, "UIEditorButtonTopLeft", "H8", GetEditorButtonPosition(8, 6), Gravity.TopLeft, () => OnEditorEnvironmentClick(StaticObjectType.House8));
    }

    /// <summary>
    /// Turns a grid cell into a positive offset from a corner. The sign is applied later by
    /// ApplyGravity.
    /// </summary>
    private static Vector2 GetEditorButtonPosition(int x, int y)
    {
        // Cell (x, y) sits at 8*(x+1) + 170*x across and 8*(y+1) + 170*y down. For example, (1,0)
        // gives (186, 8) and (2,3) gives (364, 542).
        return new Vector2(EditorButtonMargin * (x + 1) + EditorButtonSize * x, EditorButtonMargin * (y + 1) + EditorButtonSize * y);
    }


    /// <summary>
    /// Shows the named button, creating it on first use. Label, position, click listener and
    /// anchoring are applied only when the button is created. A reused button just gets
    /// SetActive(true) and keeps its first text, cell and handler, so changing any of these needs
    /// the old instance to be gone.
    /// </summary>
    private void ShowButton(string buttonName, string prefab, string text, Vector2? position, Gravity gravity, UnityAction clickAction)
    {
        // A hidden button from an earlier refresh is found here and reused instead of duplicated.
        var button = FindUiElement(buttonName);
        if (button == null)
        {
            var button1 = (GameObject)Instantiate(Resources.Load("UIPrefabs/" + prefab));
            // Passing false keeps the prefab's local RectTransform values relative to the canvas,
            // not its world placement.
            button1.transform.SetParent(_canvas.transform, false);
            // The label is the first Text found in the prefab's hierarchy.
            button1.GetComponentInChildren<Text>().text = text;
            // With a null position, the prefab's own offset is kept, and ApplyGravity still flips
            // its signs.
            if (position != null)
            {
                button1.GetComponent<RectTransform>().anchoredPosition = position.Value;
            }

            button1.name = buttonName;
            // The listener is attached once, when the button is created. The lambdas passed in
            // capture their menu or object type at that point.
            button1.GetComponent<Button>().onClick.AddListener(clickAction);
            // Must run after the position is set, because ApplyGravity negates whatever
            // anchoredPosition currently holds.
            ApplyGravity(gravity, button1.GetComponent<RectTransform>());
        }
        else
        {
            button.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the selected object's BaseGameObjectBehaviuor. It returns null when nothing is
    /// selected or when that component is missing, and callers check both cases with one null test.
    /// </summary>
    static BaseGameObjectBehaviuor GetCurrentBehaviuor()
    {
        var editorObject = GameManager.GetState().CurrentEditorObject;
        if (editorObject != null)
        {
            return editorObject.GetComponent<BaseGameObjectBehaviuor>();
        }
        return null;
    }

    /// <summary>
    /// Passes the chosen menu to ToggleGameMenu and clears the selection. The tool buttons tied to
    /// a selected object then stop showing.
    /// </summary>
    static void OnEditorMenuClick(GameMenu gameMenu)
    {
        GameManager.GetState().ToggleGameMenu(gameMenu);
        GameManager.GetState().CurrentEditorObject = null;
    }

    /// <summary>
    /// Places a new rail segment. The prefab path is built from the lowercased enum name:
    /// InnerSwitch gives "Prefabs/segment_innerswitch".
    /// </summary>
    static void OnEditorSegmentClick(RailSegmenType type)
    {
        // Runs first because it clears CurrentEditorObject. A successful placement then sets the
        // new segment as the selection, and a failed one leaves nothing selected.
        OnEditorMenuClick(GameMenu.Segments);
        var segment = (GameObject)Instantiate(Resources.Load("Prefabs/segment_" + type.ToString().ToLower()));
        // If PlaceOnDefaultPosition reports failure, the new instance is destroyed at once so no
        // unplaced segment is left in the scene.
        if (!segment.GetComponent<SingleCellObjectBehaviour>().PlaceOnDefaultPosition())
        {
            Destroy(segment);
        }
        else
        {
            // Rails are only built for a segment that was placed, using the same type that chose
            // the prefab.
            segment.GetComponent<RailSegmentBehaviour>().CreateRails(type);
            GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = segment;
        }
    }

    /// <summary>
    /// Loads "Prefabs/car_" plus the lowercased type, so Loco2 gives "Prefabs/car_loco2". SetType
    /// runs before placement.
    /// </summary>
    static void OnEditorCarClick(CarType type)
    {
        OnEditorMenuClick(GameMenu.Cars);
        var car = (GameObject)Instantiate(Resources.Load("Prefabs/car_" + type.ToString().ToLower()));
        car.GetComponent<CarBehaviour>().SetType(type);
        // On success, the car becomes both the editor selection and the controlled car. On failure
        // it is destroyed and neither field is set.
        if (car.GetComponent<BaseGameObjectBehaviuor>().PlaceOnDefaultPosition())
        {
            GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = car;
            GameManager.GetInstance().GetComponent<GameState>().currentControlledCar = car.GetComponent<CarBehaviour>();
        }
        else
        {
            Destroy(car);
        }
    }

    /// <summary>
    /// Same flow as OnEditorCarClick, but loads the "Prefabs/target_" prefab for the type. Its
    /// CarBehaviour is stored as the controlled car in the same way.
    /// </summary>
    static void OnEditorTargetClick(CarType type)
    {
        OnEditorMenuClick(GameMenu.Targets);
        var car = (GameObject)Instantiate(Resources.Load("Prefabs/target_" + type.ToString().ToLower()));
        car.GetComponent<CarBehaviour>().SetType(type);
        if (car.GetComponent<BaseGameObjectBehaviuor>().PlaceOnDefaultPosition())
        {
            GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = car;
            GameManager.GetInstance().GetComponent<GameState>().currentControlledCar = car.GetComponent<CarBehaviour>();
        }
        else
        {
            Destroy(car);
        }
    }

    /// <summary>
    /// Unlike segments and cars, flora has no placement check. The object is always selected and
    /// put at the world origin with zero rotation. StaticGameObjectBahaviour.GetPrefabName chooses
    /// the prefab.
    /// </summary>
    static void OnEditorFloraClick(StaticObjectType type)
    {
        OnEditorMenuClick(GameMenu.Flora);
        var flora = (GameObject)Instantiate(Resources.Load("Prefabs/" + StaticGameObjectBahaviour.GetPrefabName(type)));
        flora.GetComponent<StaticGameObjectBahaviour>().staticObjectType = type;
        GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = flora;
        flora.transform.position = new Vector3(0, 0, 0);
        flora.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // Moves the highlight under the new object's x and z, at height -0.025.
        GameManager.GetInstance().highlightObject.transform.position = new Vector3(flora.transform.position.x, -0.025f, flora.transform.position.z);
    }

    /// <summary>
    /// Same flow as flora. The difference is the rotation: the prefab's x Euler angle is kept while
    /// y and z are zeroed.
    /// </summary>
    static void OnEditorEnvironmentClick(StaticObjectType type)
    {
        OnEditorMenuClick(GameMenu.Buildings);
        var building = (GameObject)Instantiate(Resources.Load("Prefabs/" + StaticGameObjectBahaviour.GetPrefabName(type)));
        building.GetComponent<StaticGameObjectBahaviour>().staticObjectType = type;
        GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = building;
        building.transform.position = new Vector3(0, 0, 0);
        building.transform.rotation = Quaternion.Euler(building.transform.eulerAngles.x, 0, 0);
        GameManager.GetInstance().highlightObject.transform.position = new Vector3(building.transform.position.x, -0.025f, building.transform.position.z);
    }

    /// <summary>
    /// Rotation handlers do nothing when there is no selection, and they do not call Refresh.
    /// </summary>
    static void OnEditorRotateCw()
    {
        var behaviuor = GetCurrentBehaviuor();
        if (behaviuor != null)
        {
            behaviuor.RotateCW();
        }
    }

    static void OnEditorRotateCCW()
    {
        var behaviuor = GetCurrentBehaviuor();
        if (behaviuor != null)
        {
            behaviuor.RotateCCW();
        }
    }

    /// <summary>
    /// Acts only when the selection is also a rail segment. The switch button is shown only for
    /// such segments anyway.
    /// </summary>
    static void OnEditorSwitch()
    {
        var behaviuor = GetCurrentBehaviuor();
        if (behaviuor != null)
        {
            var segment = behaviuor.GetComponent<RailSegmentBehaviour>();
            if (segment != null)
            {
                segment.Switch();
            }
        }
    }

    /// <summary>
    /// Calls the behaviour's OnDestroy directly and clears the selection before destroying the
    /// GameObject. Refresh always runs, even with nothing selected, so the tool buttons are hidden
    /// again.
    /// </summary>
    private void OnEditorDelete()
    {
        var behaviuor = GetCurrentBehaviuor();
        if (behaviuor != null)
        {
            behaviuor.OnDestroy();
            GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = null;
            Destroy(behaviuor.gameObject);
        }
        Refresh();
    }

    /// <summary>
    /// Flips the lock flag and refreshes. Because LCK and UNL are different buttons, the refresh
    /// hides one and shows the other.
    /// </summary>
    private void onEditorLockUnlock()
    {
        var behaviuor = GetCurrentBehaviuor();
        if (behaviuor != null)
        {
            behaviuor.IsLocked = !behaviuor.IsLocked;
            Refresh();
        }
    }

    /// <summary>
    /// Saves the level under its current name, switches to play-while-editing, then reloads that
    /// same name as a user level. The save must come first, or the reload would not include the
    /// latest edits.
    /// </summary>
    static void OnEditorPlayClick()
    {
        LevelManager.SaveCurrentLevel(GameManager.GetState().currentLevel.name);
        GameManager.SetGameMode(GameMode.PlayWhileEditingMode);
        LevelManager.LoadLevel(GameManager.GetState().currentLevel.name, LoadLevelType.User);
    }

    /// <summary>
    /// Returns to editor mode by reloading the level by name without saving first. Anything changed
    /// while playing is only kept if it was saved somewhere else.
    /// </summary>
    static void OnEditorEditClick()
    {
        GameManager.SetGameMode(GameMode.EditorMode);
        LevelManager.LoadLevel(GameManager.GetState().currentLevel.name, LoadLevelType.User);
    }

    /// <summary>
    /// Opens the save dialog with GameGUI's name field prefilled from the current level.
    /// </summary>
    static void OnEditorSaveClick()
    {
        GameManager.GetState().CurrentGameMenu = GameMenu.FileSaveDialog;
        FindObjectOfType<GameGUI>()._currentLevelName = GameManager.GetState().currentLevel.name;
    }

    static void OnEditorLoadClick()
    {
        GameManager.GetState().CurrentGameMenu = GameMenu.FileOpenDialog;
    }

    /// <summary>
    /// Copies the level's two-star and three-star step counts into GameGUI's text fields as
    /// strings. The last assignment leaves EditLevelStarsDialog as the open menu.
    /// </summary>
    static void OnEditorStarsClick()
    {
        GameManager.GetState().CurrentGameMenu = GameMenu.FileOpenDialog;
        FindObjectOfType<GameGUI>()._twoStarsText = GameManager.GetState().currentLevel.twoStarsSteps.ToString();
        FindObjectOfType<GameGUI>()._threeStarsText = GameManager.GetState().currentLevel.threeStarsSteps.ToString();
        GameManager.GetState().CurrentGameMenu = GameMenu.EditLevelStarsDialog;
    }

    /// <summary>
    /// Re-anchors a button to one corner, with the pivot on that corner, and flips the offset signs
    /// so positive grid offsets point into the screen.
    /// </summary>
    void ApplyGravity(Gravity gravity, RectTransform rectTransform)
    {
        if (gravity == Gravity.TopLeft)
        {
            rectTransform.anchorMin = new Vector2(0, 1);
            rectTransform.anchorMax = new Vector2(0, 1);
            rectTransform.pivot = new Vector2(0, 1);

            // Only y is negated, because moving down from the top edge is negative. Offset (186,
            // 8) becomes (186, -8).
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -rectTransform.anchoredPosition.y);
        }
        else if (gravity == Gravity.TopRight)
        {
            rectTransform.anchorMin = new Vector2(1, 1);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.pivot = new Vector2(1, 1);

            // Both axes are negated, because moving left from the right edge is also negative.
            // Offset (8, 178) becomes (-8, -178).
            rectTransform.anchoredPosition = new Vector2(-rectTransform.anchoredPosition.x, -rectTransform.anchoredPosition.y);
        }
    }
}
