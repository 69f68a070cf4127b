/*
 * Holds scene references and the global mode logic behind a static instance, which is found with
 * FindObjectOfType if something asks for it before Start runs. GameState and UiManager are fetched
 * with GetComponent on the manager itself, so they must sit on the same GameObject. SetGameMode
 * may reload the intro level, then stores the mode in GameState, repositions the camera and shows
 * or hides the throttle. For plain play mode it also picks the opening menu.
 */
using GridFramework.Grids;
using UnityEngine;

/// <summary>
/// Public interface to obtain singleton references
/// </summary>
public class GameManager : MonoBehaviour
{
    public HexGrid gameGrid;            ///< Scene game grid
    public Terrain terrain;
    public GameObject highlightObject;
    public GameObject carBlinkingObject;
    public GameObject segmentBlinkingObject;

    public GameObject throttleBase;
    public GameObject throttle;
    public AudioSource backgroungAudio1;
    public AudioSource railSwitchSound;
    public GameObject parentStaticObject;

    private static GameManager _instance;

    public void Start()
    {
        _instance = this;
        // Keeps the device screen from dimming or sleeping while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Entering the intro here may also load the intro level, depending on the mode GameState
        // already holds.
        SetGameMode(GameMode.Intro);

        // Sound off is applied at startup the way SetSoundEnabled applies it, through the volume.
        if (!GetState().IsSoundEnabled())
        {
            AudioListener.volume = 0;
        }
        setupCameraPosition();       
    }

    public void Update()
    {
       // In debug builds the camera is recomputed every frame, so a window resize reframes the
       // view at once.
       if (BuildConfig.IsDebug())
        {
            setupCameraPosition();
        }
    }

    public static GameManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<GameManager>();
        }

        return _instance;
    }

    public static bool IsDebug()
    {
        return GetInstance().GetComponent<GameState>().isDebug;
    }

    public static GameState GetState()
    {
        return GetInstance().GetComponent<GameState>();
    }

    public static UiManager GetUiManager()
    {
        return GetInstance().GetComponent<UiManager>();
    }

    public static ThrottleBehaviour GetThrottle()
    {
        return GetInstance().throttle.GetComponent<ThrottleBehaviour>();
    }

    public void CompleteCurrentLevel()
    {
        // Only play mode records the level as completed in LevelManager; the completed dialog
        // opens in every mode.
        if (GetState().CurrentGameMode == GameMode.PlayMode)
        {
            LevelManager.SetCurrentLevelAsCompleted();
        }
        GetState().CurrentGameMenu = GameMenu.LevelCompletedDialog;
    }

    // Changes the current game mode
    public static void SetGameMode(GameMode mode)
    {
        // Set common stuff for all the modes
        if (mode == GameMode.Intro && GetState().CurrentGameMode != GameMode.LevelSelector && GetState().CurrentGameMode != GameMode.SelectGameTypeMode)
        {
            if (GetState().CurrentGameMode == GameMode.EditorMode)
            {
                GetState().CurrentGameMode = mode;
            }
            LevelManager.LoadLevel("intro", LoadLevelType.Resource);
        }
        else if (mode == GameMode.LevelSelector && GetState().CurrentGameMode != GameMode.Intro)
        {
            LevelManager.LoadLevel("intro", LoadLevelType.Resource);
        }
        GetState().CurrentGameMode = mode;
        setupCameraPosition();
        // The throttle is visible in both play modes and in the editor, and hidden in all other
        // modes.
        if (mode == GameMode.PlayMode || mode == GameMode.PlayWhileEditingMode || mode == GameMode.EditorMode)
        {
            GetThrottle().Show();
        }
        else
        {
            GetThrottle().Hide();
        }


        // Only plain play mode picks the menu. Level ids below 5 or equal to 11 always get the
        // tutorial. The Inglenook level gets it only while its PlayerPrefs key is absent and
        // otherwise keeps the current menu. Every other level goes to the root menu.
        if (mode == GameMode.PlayMode)
        {
            if (GetState().currentLevel.id < 5 || GetState().currentLevel.id == 11)
            {
                Debug.Log("Show tutorial");
                GetState().CurrentGameMenu = GameMenu.TutorialDialog;
            }
            else if (GetState().currentLevel.id == Level.INGLENOOKSIDINGS_ID)
            {
                if (PlayerPrefs.HasKey("INGLENOOKS_TUTORIAL_SHOWED") == false)
                {
                    GetState().CurrentGameMenu = GameMenu.TutorialDialog;
                }
            }
            else
            {
                GetState().CurrentGameMenu = GameMenu.Root;
            }
        }
    }

    // Setup camera to the current mode
    private static void setupCameraPosition()
    {
        // Outside the editor the grid and highlight are hidden, and the camera moves equally up
        // and back by an offset from the gap between 1.78 and the window aspect. A 1.333 window
        // gives 0.447 × 10 = 4.47, putting the camera at (0, 29.47, -29.47). A 2.333 window gives
        // -0.553 × 5 ≈ -2.77, putting it at (0, 22.23, -22.23).
        if (GetState().CurrentGameMode != GameMode.EditorMode)
        {
            GetInstance().gameGrid.gameObject.GetComponent<GridFramework.Renderers.GridRenderer>().enabled = false;
            GetInstance().highlightObject.GetComponent<Renderer>().enabled = false;

            float targetAspect = 1.78f;
            // determine the game window's current aspect ratio
            float windowaspect = (float)Screen.width / (float)Screen.height;

            float scaleheight = targetAspect - windowaspect;
            float cameraOffset = 0f;
            if (scaleheight > 0)
            {
                cameraOffset = scaleheight * 10f;
            }
            else
            {
                cameraOffset = scaleheight * 5f;
            }

            Camera.main.transform.position = new Vector3(0f, 25f + cameraOffset, -25f - cameraOffset);
        }
        else
        {
            // The editor shows the grid and highlight and uses a fixed camera position that
            // ignores the aspect.
            GetInstance().gameGrid.gameObject.GetComponent<GridFramework.Renderers.GridRenderer>().enabled = true;
            GetInstance().highlightObject.GetComponent<Renderer>().enabled = true;
            Camera.main.transform.position = new Vector3(0f, 30f, -30f);

        }
    }
}
