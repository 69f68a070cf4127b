/*
 * Stores the shared game state as a component on the manager's object. Setting the mode, the menu
 * or the editor object refreshes the UI at once. The editor object setter also shows or hides the
 * highlight marker and moves it.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    private GameObject _currentEditorObject;
    private GameMode _currentGameMode;
    private GameMenu _currentGameMenu;
    public GameType currentGameType;
    public CarBehaviour currentControlledCar;
    public Level currentLevel;
    public bool isDebug;
    public int completedSteps;
    public bool isExecutingInstructions;
    public float startLevelTime;

    /// <summary>
    /// Cached sound setting; null means PlayerPrefs has not been read yet.
    /// </summary>
    public bool? _isSoundEnabled;

    public bool IsSoundEnabled()
    {
        if (_isSoundEnabled.HasValue == false)
        {
            // A missing key counts as enabled; when the key exists, only a stored 1 counts as on.
            _isSoundEnabled = PlayerPrefs.HasKey("SOUND_ENABLED") == false || PlayerPrefs.GetInt("SOUND_ENABLED") == 1;            
        }
        return _isSoundEnabled.Value;
    }

    public void SetSoundEnabled(bool value)
    {
        _isSoundEnabled = value;
        // Saved at once so the choice survives a restart, and applied through the global listener
        // volume.
        PlayerPrefs.SetInt("SOUND_ENABLED", value ? 1 : 0);
        PlayerPrefs.Save();
        AudioListener.volume = value ? 1 : 0;
    }

    public GameMode CurrentGameMode
    {
        get
        {
            return _currentGameMode;
        }
        set
        {
            _currentGameMode = value;
            GameManager.GetUiManager().Refresh();
        }
    }

    public GameMenu CurrentGameMenu
    {
        get
        {
            return _currentGameMenu;
        }
        set
        {
            _currentGameMenu = value;
            GameManager.GetUiManager().Refresh();
        }
    }

    public GameObject CurrentEditorObject
    {
        get
        {
            return _currentEditorObject;
        }
        set
        {
            _currentEditorObject = value;
            GameManager.GetUiManager().Refresh();
            // A null object hides the marker; otherwise the marker takes the object's x and z,
            // with y at -0.025.
            GameManager.GetInstance().highlightObject.SetActive(value != null);
            if (value != null)
            {
                GameManager.GetInstance().highlightObject.transform.position = new Vector3(value.transform.position.x, -0.025f, value.gameObject.transform.position.z);
            }
        }
    }

    public void ToggleGameMenu(GameMenu gameMenu)
    {
        // From the root menu this opens the given menu; from any other menu it returns to the
        // root, even if a different menu was open.
        CurrentGameMenu = _currentGameMenu == GameMenu.Root ? gameMenu : GameMenu.Root;
    }
}
