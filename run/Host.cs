/*
 * Builds the scene objects that the game's scripts expect, wires them into GameManager's fields
 * and then runs one frame before any command is read. Each command line that Execute handles
 * becomes mouse or key state plus one or more fixed frames, and Frame clears the one-frame input
 * flags after Player.Frame has run. Presses are aimed by ControlPoint, which searches the buttons
 * and text fields recorded in the last GUI pass and the canvas buttons, or by ObjectPoint, which
 * projects an object's collider to the screen and checks the point with a ray cast. Show turns the
 * same state into text, and Program calls Execute until QuitRequested turns true, then calls Quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GridFramework.Grids;
using GridFramework.Renderers;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays the part of Unity's scene and player: builds the objects that the game's scripts expect,
/// runs frames of 1/30 s and turns typed commands into the player's input.
/// </summary>
public class Host
{
    /// <summary>
    /// Every frame adds this fixed step to Time.time, so 30 frames add one second to the level time
    /// that Show prints.
    /// </summary>
    const float FrameTime = 1f / 30f;

    public Host(bool debug, bool android, string dataDir)
    {
        Player.Reset();
        Screen.width = 1280;
        Screen.height = 720;
        Debug.isDebugBuild = debug;
        Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
        Application.persistentDataPath = dataDir;
        BuildScene(debug);
        Frame();
    }

    /// <summary>
    /// Program checks this before reading each line and stops reading as soon as it is true.
    /// </summary>
    public bool QuitRequested { get { return Player.quitRequested; } }

    static void BuildScene(bool debug)
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        // Tilted 45 degrees about x, so the view looks down on the board at a slant.
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);

        // The lever stands beside the board at the bottom right of the play view.
        var throttleBase = new GameObject("throttleBase");
        throttleBase.transform.position = new Vector3(22, 0, -13);
        var throttle = new GameObject("throttle");
        // Passing false keeps the child's zero local pose, so the lever sits exactly on the base
        // at (22, 0, -13).
        throttle.transform.SetParent(throttleBase.transform, false);
        throttle.AddComponent<ThrottleBehaviour>();
        var lever = throttle.AddComponent<BoxCollider>();
        // The box is lifted by half its height, so it spans 0 to 3 above the base, where
        // ObjectPoint's rays can hit it.
        lever.size = new Vector3(1.5f, 3, 1.5f);
        lever.center = new Vector3(0, 1.5f, 0);

        var grid = new GameObject("grid").AddComponent<HexGrid>();
        grid.smallRadius = GameConstants.HEX_CELL_SMALL_RADIUS;
        grid.gameObject.AddComponent<GridRenderer>();

        var terrain = new GameObject("terrain").AddComponent<Terrain>();
        terrain.terrainData.size = new Vector3(100, 0, 100);
        // Moved by half its 100 × 100 size, so the terrain covers -50 to 50 on x and z around the
        // origin.
        terrain.transform.position = new Vector3(-50, 0, -50);

        var highlight = new GameObject("highlight");
        highlight.AddComponent<Renderer>();
        var carBlink = Marker("carBlink");
        var segmentBlink = Marker("segmentBlink");

        var music = new GameObject("music").AddComponent<AudioSource>();
        music.Play();
        var switchSound = new GameObject("switchSound").AddComponent<AudioSource>();

        var canvas = new GameObject("canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        new GameObject("eventSystem").AddComponent<EventSystem>();

        var wheel = new GameObject("waterWheel");
        wheel.transform.position = new Vector3(-16, 0, 12);
        wheel.AddComponent<Muehlenrad>();

        var gameManager = new GameObject("GameManager");
        var manager = gameManager.AddComponent<GameManager>();
        gameManager.AddComponent<GameState>().isDebug = debug;
        gameManager.AddComponent<UiManager>();
        var gui = gameManager.AddComponent<GameGUI>();
        gameManager.AddComponent<GameInput>();
        manager.gameGrid = grid;
        manager.terrain = terrain;
        manager.highlightObject = highlight;
        manager.carBlinkingObject = carBlink;
        manager.segmentBlinkingObject = segmentBlink;
        manager.throttleBase = throttleBase;
        manager.throttle = throttle;
        manager.backgroungAudio1 = music;
        manager.railSwitchSound = switchSound;
        manager.parentStaticObject = new GameObject("statics");

        // The GUI's styles are named after their fields; its textures and skin are blank.
        foreach (var field in typeof(GameGUI).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Because each style carries its field's name, every control drawn with it records
            // that name, and a 'press' line can find a button by it; textures likewise carry their
            // field name into DrawTexture's record.
            if (field.FieldType == typeof(GUIStyle))
            {
                field.SetValue(gui, new GUIStyle(field.Name));
            }
            else if (field.FieldType == typeof(Texture))
            {
                field.SetValue(gui, new Texture { name = field.Name });
            }
        }
        gui.guiSkin = new GUISkin();
    }

    /// <summary>
    /// Its renderer is off and it is parked at (100, 0, 100), outside the terrain's -50 to 50
    /// square.
    /// </summary>
    static GameObject Marker(string name)
    {
        var marker = new GameObject(name);
        marker.AddComponent<Renderer>().enabled = false;
        marker.AddComponent<BlinkBehaviour>();
        marker.transform.position = new Vector3(100, 0, 100);
        return marker;
    }

    static void Frame()
    {
        // The step is set before Player.Frame so that frame's scripts read it; the flags are
        // cleared only afterwards, so a press, release or key set by Host is seen in exactly one
        // frame.
        Time.deltaTime = FrameTime;
        Time.time += FrameTime;
        Player.Frame();
        Input.buttonDown = false;
        Input.buttonUp = false;
        Input.keyDown = KeyCode.None;
    }

    static void Press(Vector2 point)
    {
        // buttonDown lasts this one frame, while button stays true until Release, so 'hold'
        // followed by 'move' drags.
        Input.mousePosition = new Vector3(point.x, point.y, 0);
        Input.buttonDown = Input.button = true;
        Frame();
    }

    static void Release()
    {
        // Release takes a frame of its own, so 'press' and 'tap' each advance time by two frames.
        Input.button = false;
        Input.buttonUp = true;
        Frame();
    }

    /// <summary>
    /// Carries out one command line; what it prints goes to standard output.
    /// </summary>
    public void Execute(string line)
    {
        // Everything from the first '#' on is dropped, so a line such as '# note' ends up empty
        // and does nothing.
        if (line.Contains('#'))
        {
            line = line.Substring(0, line.IndexOf('#'));
        }
        var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // A name or text may have spaces; a number after it counts which one is meant.
        int count;
        int last = words.Length;
        // 'press Play 2' gives argument 'Play' and count 2; 'frames 10' has only two words, so 10
        // stays the argument and count is 1; a name that ends in a number needs a count after it,
        // as in 'press Level 3 1'.
        if (words.Length > 2 && int.TryParse(words[last - 1], out count))
        {
            last--;
        }
        else
        {
            count = 1;
        }
        // Runs of spaces or tabs inside a name collapse to one space; a command with no other
        // words gets null.
        string argument = words.Length > 1 ? string.Join(" ", words, 1, last - 1) : null;
        Vector2? point;
        switch (words[0])
        {
            case "frames":
                for (int i = 0; i < int.Parse(argument); i++)
                {
                    Frame();
                }
                return;
            case "press":
                point = ControlPoint(argument, count);
                if (point.HasValue)
                {
                    Press(point.Value);
                    Release();
                    return;
                }
                // A target that is not found falls through to the '?' line below, and no frame is
                // run.
                break;
            case "tap":
            case "hold":
                // 'tap' presses and releases on the object, while 'hold' leaves the button down
                // for later 'move' and 'release' lines.
                point = ObjectPoint(argument);
                if (point.HasValue)
                {
                    Press(point.Value);
                    if (words[0] == "tap")
                    {
                        Release();
                    }
                    return;
                }
                break;
            case "move":
                // 'move' reads its own two words in invariant culture; in 'move 10 -5' the -5 is
                // also taken as a count, which move ignores.
                Input.mousePosition += new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                Frame();
                return;
            case "release":
                Release();
                return;
            case "type":
                // The text goes to the count-th text field of the next GUI pass, counting from 1,
                // and GUI.EndPass clears it after that pass.
                GUI.typed[count] = argument;
                Frame();
                return;
            case "key":
                // The argument must be a KeyCode member name, and Enum.Parse matches it
                // case-sensitively.
                Input.keyDown = (KeyCode)Enum.Parse(typeof(KeyCode), argument);
                Frame();
                return;
            case "show":
                Console.Write(Show());
                return;
        }
        // Unknown commands and targets that are not found are echoed after '? ', without the
        // stripped comment.
        Console.WriteLine("? " + line.Trim());
    }

    /// <summary>
    /// A point of the count-th control of the last frame, or active canvas button, whose text, style or
    /// object name is the name, in pixels from the bottom left: its centre, or where no other control
    /// lies over it, as a player clicks.
    /// </summary>
    static Vector2? ControlPoint(string name, int count)
    {
        // Buttons and text fields act both as targets and as covers in the overlap test below; GUI
        // rects (y down) are flipped to screen pixels (y up), so at height 720 a rect at y 100,
        // height 40, starts at y 580.
        var controls = GUI.lastDrawn
            .Where(control => control.kind == "Button" || control.kind == "TextField")
            .Select(control => new { matches = control.text == name || control.style == name, rect = new Rect(control.rect.x, Screen.height - control.rect.yMax, control.rect.width, control.rect.height) })
            .Concat(CanvasButtons().Select(button => new { matches = button.name == name || button.GetComponentInChildren<UnityEngine.UI.Text>().text == name, rect = button.GetComponent<RectTransform>().ScreenRect() }))
            .ToList();
        // The count-th match in list order: controls of the last GUI pass first, then canvas
        // buttons; a count of 0 or less picks the first.
        var target = controls.Where(control => control.matches).Skip(count - 1).FirstOrDefault();
        if (target == null)
        {
            return null;
        }
        // Twenty-five points at fractions 0.5, 0.3, 0.7, 0.1 and 0.9 of width and height, centre
        // first; the first point that no other listed control contains wins, and the centre is
        // used when every point is covered.
        var points = new[] { 0.5f, 0.3f, 0.7f, 0.1f, 0.9f }.SelectMany(u => new[] { 0.5f, 0.3f, 0.7f, 0.1f, 0.9f }.Select(v => new Vector2(target.rect.x + u * target.rect.width, target.rect.y + v * target.rect.height)));
        return points.FirstOrDefault(point => controls.All(control => control == target || !control.rect.Contains(point)), target.rect.center);
    }

    static IEnumerable<UnityEngine.UI.Button> CanvasButtons()
    {
        // Elements without a Button are dropped, and the rest come in reverse order; ControlPoint
        // and Show both use this order.
        return EventSystem.Elements().Select(element => element.GetComponent<UnityEngine.UI.Button>()).Where(button => button != null).Reverse();
    }

    /// <summary>
    /// A screen point whose ray reaches the object first: its collider's centre or a point of its top.
    /// </summary>
    static Vector2? ObjectPoint(string name)
    {
        // Newest first: a level's own objects before the scene's, whose lazily given ids may repeat theirs.
        int id;
        // A name that parses as an int is taken as an id, and only objects with
        // BaseGameObjectBehaviuor can match it, so an object whose name is a number cannot be
        // found by that name.
        var target = Player.Objects().Reverse().FirstOrDefault(gameObject => int.TryParse(name, out id)
            ? gameObject.GetComponent<BaseGameObjectBehaviuor>() != null && gameObject.GetComponent<BaseGameObjectBehaviuor>().GetId() == id
            : gameObject.name == name);
        if (target == null)
        {
            return null;
        }
        // The object's position is tried first, then, when it has a BoxCollider, 25 points on the
        // collider's top face.
        var candidates = new List<Vector3> { target.transform.position };
        var box = target.GetComponent<BoxCollider>();
        if (box != null)
        {
            // u and v run -0.4, -0.2, 0, 0.2 and 0.4; the bound of 0.41 keeps the last step, which
            // repeated float sums can push slightly past 0.4.
            for (float u = -0.4f; u <= 0.41f; u += 0.2f)
            {
                for (float v = -0.4f; v <= 0.41f; v += 0.2f)
                {
                    // A local y of half the box height above its centre lies on the top face,
                    // which TransformPoint maps to world space.
                    candidates.Add(target.transform.TransformPoint(box.center + Vector3.Scale(box.size, new Vector3(u, 0.5f, v))));
                }
            }
        }
        foreach (var candidate in candidates)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(candidate);
            RaycastHit hit;
            // A candidate counts only when the ray through its screen point hits the target first,
            // so points hidden behind another collider are passed over.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(screen), out hit) && hit.transform.gameObject == target)
            {
                return new Vector2(screen.x, screen.y);
            }
        }
        // When no candidate's ray reaches the target first, the screen point of its position is
        // returned anyway.
        Vector3 centre = Camera.main.WorldToScreenPoint(target.transform.position);
        return new Vector2(centre.x, centre.y);
    }

    /// <summary>
    /// The screen as text: the game's state, the controls drawn in the last frame, the active canvas
    /// buttons and the objects on the board.
    /// </summary>
    public static string Show()
    {
        var state = GameManager.GetState();
        var text = new System.Text.StringBuilder();
        var level = state.currentLevel;
        // Time is seconds since startLevelTime, or 0 while that is 0; with no level, the name is
        // '-' and the id is 0.
        text.AppendFormat("mode {0} menu {1} level {2} id {3} moves {4} time {5:0.00}\n", state.CurrentGameMode, state.CurrentGameMenu,
            level == null ? "-" : level.name, level == null ? 0 : level.id, state.completedSteps, state.startLevelTime == 0 ? 0 : Time.time - state.startLevelTime);
        // Boxes without text are left out; a control with no style shows '-'.
        foreach (var control in GUI.lastDrawn.Where(control => control.kind != "Box" || !string.IsNullOrEmpty(control.text)))
        {
            text.AppendFormat("  {0} \"{1}\" {2}{3}\n", control.kind, control.text, control.style ?? "-", control.enabled ? "" : " disabled");
        }
        foreach (var button in CanvasButtons())
        {
            text.AppendFormat("  canvas {0} \"{1}\"\n", button.name, button.GetComponentInChildren<UnityEngine.UI.Text>().text);
        }
        foreach (var tile in UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>().Reverse())
        {
            // Rotation is the y Euler angle, rounded to whole degrees.
            text.AppendFormat("  tile {0} {1} rail {2} at {3} rotation {4:0}\n", tile.GetId(), tile.GetSegmentType(), tile.GetActiveRailIndex(), Place(tile.transform.position), tile.transform.eulerAngles.y);
        }
        // A target is reported as completed when an object named target_completed lies within 0.01
        // of its position.
        var completedMarkers = Player.Objects().Where(gameObject => gameObject.name == "target_completed").Select(gameObject => gameObject.transform.position).ToList();
        foreach (var car in UnityEngine.Object.FindObjectsOfType<CarBehaviour>().Reverse())
        {
            // Anything that is not a ConcreteCarBehaviour prints as a target, which may show
            // 'completed' instead of 'controlled'.
            bool isCar = car is ConcreteCarBehaviour;
            text.AppendFormat("  {0} {1} {2} at {3} on {4}{5}\n", isCar ? "car" : "target", car.GetId(), car.GetCarType(), Place(car.transform.position),
                car.GetCenterPoint() == null ? "-" : car.GetCenterPoint().segment.GetId().ToString(),
                isCar ? (car == state.currentControlledCar ? " controlled" : "") : (completedMarkers.Any(marker => Vector3.Distance(marker, car.transform.position) < 0.01f) ? " completed" : ""));
        }
        foreach (var coupling in UnityEngine.Object.FindObjectsOfType<CarConnection>().Reverse())
        {
            // An uncoupled coupling still prints, as loose, for as long as its object exists.
            text.AppendFormat("  coupling {0} {1}-{2} {3}\n", coupling.GetId(), coupling.firstCar.GetId(), coupling.secondCar.GetId(), coupling.IsConnected() ? "coupled" : "loose");
        }
        foreach (var scenery in UnityEngine.Object.FindObjectsOfType<StaticGameObjectBahaviour>().Reverse())
        {
            text.AppendFormat("  scenery {0} {1} at {2}\n", scenery.GetId(), scenery.staticObjectType, Place(scenery.transform.position));
        }
        return text.ToString();
    }

    static string Place(Vector3 position)
    {
        // Only x and z are printed, with two decimals in invariant culture: (1.5, 0, -2) prints as
        // (1.50, -2.00).
        return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", position.x, position.z);
    }

    /// <summary>
    /// The player quits: its preferences are written.
    /// </summary>
    public void Quit()
    {
        // Program calls this once, after the command loop ends, whether the input ran out or a
        // quit was requested.
        PlayerPrefs.Save();
    }
}
