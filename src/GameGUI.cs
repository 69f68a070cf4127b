/*
 * Draws the game's whole immediate-mode interface each frame and drives navigation by reading and
 * writing the shared game state's current mode and current menu. Start scales fonts to the screen,
 * restores the chosen puzzle difficulties from PlayerPrefs, prepares interstitial ads and Google
 * Play Games, and decides whether the rating dialog is due. OnGUI first checks for a modal menu,
 * draws only that dialog and returns; otherwise it draws the screen for the current mode. Button
 * handlers change mode or menu, load levels through LevelManager, and persist settings to
 * PlayerPrefs. Record submission is split between the level-complete dialog and sendRecord through
 * the static isRecordSent flag.
 */
using UnityEngine;
using System;
using UnityEngine.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GoogleMobileAds.Api;

public class GameGUI : MonoBehaviour {

	/// <summary>
	/// Text bound to the save dialog's field; it is the name passed to
	/// LevelManager.SaveCurrentLevel on OK.
	/// </summary>
	public string _currentLevelName;

	/// <summary>
	/// Raw text of the two-star step threshold in the stars editor; ShowEditLevelStarsDialog keeps
	/// it parseable as an int.
	/// </summary>
	public string _twoStarsText;
	public string _threeStarsText;

	/// <summary>
	/// Difficulty chosen for the Inglenook puzzle; the selector arrows move it between Easy and
	/// Hard, and it is persisted under CHOOSED_COMPLEXITY_KEY_INGLENOOKS.
	/// </summary>
	private LevelComplexity _currentLevelComplexityInglenooks = LevelComplexity.Easy;

	/// <summary>
	/// Difficulty chosen for the Timesaver puzzle; unlike Inglenook its next arrow goes up to
	/// VeryHard. It is persisted under CHOOSED_COMPLEXITY_KEY_TIMESAVER.
	/// </summary>
	private LevelComplexity _currentLevelComplexityTimesaver = LevelComplexity.Easy;

	public static string CHOOSED_COMPLEXITY_KEY_TIMESAVER = "CHOOSED_COMPLEXITY_TIMESAVER";

	public static string CHOOSED_COMPLEXITY_KEY_INGLENOOKS = "CHOOSED_COMPLEXITY_INGLENOOKS";

	/// <summary>
	/// Once this key exists, Start never schedules the rating dialog again.
	/// </summary>
	public static string MARKET_RATE_COMPLETED_KEY = "MARKET_RATE_COMPLETED";

	/// <summary>
	/// Holds DateTime.Now as a string; Start reads it back with DateTime.Parse to count whole days
	/// since it was stored.
	/// </summary>
	public static string MARKET_RATE_DIALOG_TIME_KEY = "MARKET_RATE_DIALOG_TIME";

	public GUIStyle backButtonStyle;
	public GUIStyle leftButtonStyle;
	public GUIStyle rightButtonStyle;
	public GUIStyle levelButtonStyle;
	public GUIStyle lockedLevelButtonStyle;
	public GUIStyle nextLevelButtonStyle;
	public GUIStyle toLevelsButtonStyle;
	public GUIStyle retryLevelButtonStyle;
	public GUIStyle closeButtonStyle;
	public GUIStyle pauseButtonStyle;
	public GUIStyle enabledSoundButtonStyle;
	public GUIStyle disabledSoundButtonStyle;
	public GUIStyle playButtonStyle;
	public GUIStyle leadersButtonStyle;
	public GUIStyle centeredTitleLabelStyle;
	public GUIStyle centeredDescriptionLabelStyle;
	public GUIStyle movesLabelStyle;
	public GUIStyle levelNameLabelStyle;
	public GUIStyle leftAlignLabelStyle;
	public GUIStyle centeredLabelStyle;
	public GUIStyle playGameTypeButtonStyle;
	public GUIStyle tutorialBackgroundStyle;
	public GUIStyle pauseBackgroundStyle;
	public GUIStyle editorButtonStyle;
	public GUIStyle privacyButtonStyle;

	public Texture oneStarTexture;
	public Texture twoStarTexture;
	public Texture threeStarTexture;
	public Texture tutorial1_1Texture;
	public Texture tutorial1_2Texture;
	public Texture tutorial1_3Texture;
	public Texture tutorial2_1Texture;
	public Texture tutorial2_2Texture;
	public Texture tutorial3_1Texture;
	public Texture tutorial3_2Texture;
	public Texture tutorial4_1Texture;
	public Texture tutorial4_2Texture;
	public Texture tutorial4_3Texture;
	public Texture oneStarTextureCompleted;
	public Texture twoStarTextureCompleted;
	public Texture threeStarTextureCompleted;

	public Texture oneStarAloneTexture;

	/// <summary>
	/// Cached style for the save dialog, created lazily on first draw so its font size uses the
	/// screen width at that time.
	/// </summary>
	private GUIStyle openStyle;

	public GUISkin guiSkin;

	/// <summary>
	/// Read by the level-complete dialog for the puzzle modes to choose between the new-record and
	/// beat-the-record headline.
	/// </summary>
	public static bool isNewRecord = false;

	/// <summary>
	/// True means nothing is waiting to be sent. When false, the next draw of the level-complete
	/// dialog sets it back to true and submits completeLevelSeconds, so each false value causes at
	/// most one submission.
	/// </summary>
	public static bool isRecordSent = true;

	/// <summary>
	/// Finish time in seconds for the timed puzzles; shown in the level-complete dialog and
	/// reported to leaderboards in milliseconds.
	/// </summary>
	public static float completeLevelSeconds = 0f;

	/// <summary>
	/// Holds an InterstitialAd despite the name; it is created only when ads are enabled, so other
	/// code must check BuildConfig.AdsEnabled before using it.
	/// </summary>
	private InterstitialAd banner;

	// Use this for initialization
	void Start () {
		// Font sizes are fractions of the screen width so text scales with resolution; on a
		// 1920-pixel-wide screen this gives 1920 / 32 = 60.
		centeredTitleLabelStyle.fontSize = Screen.width / 32;
		centeredDescriptionLabelStyle.fontSize = Screen.width / 50;
		levelButtonStyle.fontSize = Screen.width / 32;
		playButtonStyle.fontSize = Screen.width / 32;
		movesLabelStyle.fontSize = Screen.width / 40;
		levelNameLabelStyle.fontSize = Screen.width / 40;
		leftAlignLabelStyle.fontSize = Screen.width / 40;
		centeredLabelStyle.fontSize = Screen.width / 30;
		playGameTypeButtonStyle.fontSize = Screen.width / 30;
		editorButtonStyle.fontSize = Screen.width / 55;
		privacyButtonStyle.fontSize = Screen.width / 55;

		if (PlayerPrefs.HasKey(CHOOSED_COMPLEXITY_KEY_INGLENOOKS)) {
			// Enum.Parse throws if the stored string is not a LevelComplexity name, so the saved
			// value must come from ToString of that enum, as the selector arrows write it.
			_currentLevelComplexityInglenooks = (LevelComplexity)Enum.Parse(typeof(LevelComplexity), PlayerPrefs.GetString(CHOOSED_COMPLEXITY_KEY_INGLENOOKS));
		} else {
			_currentLevelComplexityInglenooks = LevelComplexity.Easy;
		}

		if (PlayerPrefs.HasKey(CHOOSED_COMPLEXITY_KEY_TIMESAVER)) {
			_currentLevelComplexityTimesaver = (LevelComplexity)Enum.Parse(typeof(LevelComplexity), PlayerPrefs.GetString(CHOOSED_COMPLEXITY_KEY_TIMESAVER));
		} else {
			_currentLevelComplexityTimesaver = LevelComplexity.Easy;
		}

		// The ad SDK is initialized once here, and the first interstitial is requested at once so
		// one may be ready by the time ShowBanner runs.
		if (BuildConfig.AdsEnabled ()) {
			
			// Initialize the Google Mobile Ads SDK.
			MobileAds.Initialize(GameConstants.ADMOB_APP_ID);
			banner = new InterstitialAd(GameConstants.ADMOB_BANNER_ID);
	    	LoadBanner();
		}

		if (BuildConfig.LeadersEnabled ()) {
			// The Play Games platform has to be initialized and activated before the
			// UnityEngine.Social calls used for leaderboards and authentication elsewhere in this
			// class.
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.Build();

			PlayGamesPlatform.InitializeInstance(config);

			PlayGamesPlatform.Activate();

			if (BuildConfig.IsDebug ()) {
				PlayGamesPlatform.DebugLogEnabled = true;
			}
		}

		// Rating prompt schedule: the first run with no timestamp only stores the current time. A
		// later start at least MARKET_DIALOG_FREQUENCY_DAYS whole days later opens the dialog and
		// marks it completed, so it appears at most once. For example, with a frequency of 3, a
		// timestamp 2 days and 23 hours old gives Days = 2 and nothing happens yet.
		if (!PlayerPrefs.HasKey (MARKET_RATE_COMPLETED_KEY)) {
			if (PlayerPrefs.HasKey (MARKET_RATE_DIALOG_TIME_KEY)) {
				Debug.Log ("MARKET_RATE_DIALOG_TIME_KEY: " + PlayerPrefs.GetString (MARKET_RATE_DIALOG_TIME_KEY));
				DateTime lastTime = DateTime.Parse (PlayerPrefs.GetString (MARKET_RATE_DIALOG_TIME_KEY));
				TimeSpan passedTime = DateTime.Now - lastTime;
				int passedTimeDays = passedTime.Days;
				Debug.Log ("MARKET_RATE_DIALOG days: " + passedTimeDays);
				// Setting the menu here makes the next OnGUI draw the market dialog ahead of every
				// other screen.
				if (passedTimeDays >= GameConstants.MARKET_DIALOG_FREQUENCY_DAYS) {
					GameManager.GetState ().CurrentGameMenu = GameMenu.MarketDialog;
					PlayerPrefs.SetString (MARKET_RATE_DIALOG_TIME_KEY, DateTime.Now.ToString ());
					PlayerPrefs.SetString (MARKET_RATE_COMPLETED_KEY, "TRUE");
					PlayerPrefs.Save ();
				}
			} else {
				Debug.Log ("MARKET_RATE_DIALOG_TIME_KEY SET NOW");
				PlayerPrefs.SetString (MARKET_RATE_DIALOG_TIME_KEY, DateTime.Now.ToString ());
				PlayerPrefs.Save ();
			}
		}
	}

	/// <summary>
	/// Builds a fresh ad request and starts an asynchronous load into the single interstitial;
	/// ShowBanner calls it again after each show so the next ad loads in advance.
	/// </summary>
	private void LoadBanner() {
		// Create an ad request.
		AdRequest request = new AdRequest.Builder()
			.AddTestDevice("TEST_DEVICE_ID_1")
			.AddTestDevice("TEST_DEVICE_ID_2")
			.Build();

		// Load the banner with the request.
		banner.LoadAd(request);
	}

	// Update is called once per frame
	void Update () {
		// On Android the hardware back button arrives as KeyCode.Escape; on the intro screen it
		// quits, and elsewhere it follows the same path as the on-screen back button.
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				if (GameManager.GetState().CurrentGameMode != GameMode.Intro) {
					OnBackPressed ();
				} else {
					Application.Quit ();
				}
			}
		}
	}

	/// <summary>
	/// Scroll offset of the file-open list; it is a field so the position survives between OnGUI
	/// calls.
	/// </summary>
	private Vector2 scrollPosition = Vector2.zero;

	/// <summary>
	/// Called by Unity several times per frame. Each modal menu is checked in turn, and the first
	/// match draws only that dialog and returns, so the screens under it are not drawn and their
	/// buttons cannot be clicked.
	/// </summary>
	void OnGUI() {
		// The skin has to be assigned on every OnGUI call for these controls to use it.
		GUI.skin = guiSkin;

		if (GameManager.GetState().CurrentGameMenu == GameMenu.FileOpenDialog) {
			ShowFileOpenDialog ();
			return;
		}

		if (GameManager.GetState().CurrentGameMenu == GameMenu.FileSaveDialog) {
			ShowFileSaveDialog ();
			return;
		}

		if (GameManager.GetState().CurrentGameMenu == GameMenu.LevelCompletedDialog) {
			ShowLevelCompleteDialog ();
			return;
		}

		if (GameManager.GetState().CurrentGameMenu == GameMenu.TutorialDialog) {
			ShowTutorialDialog ();
			return;
		}

		if (GameManager.GetState().CurrentGameMenu == GameMenu.PauseDialog) {
			ShowPauseDialog ();
			return;
		}

		if (GameManager.GetState().CurrentGameMenu == GameMenu.EditLevelStarsDialog) {
			ShowEditLevelStarsDialog ();
			return;
		}

		if (GameManager.GetState().CurrentGameMenu == GameMenu.MarketDialog) {
			ShowMarketDialog ();
			return;
		}

		// Intro screen: a centered Play button whose height is its width divided by 2.42, plus a
		// column of square icon buttons along the right edge. Each icon is one eleventh of the
		// screen width, with gaps of one sixtieth.
		if (GameManager.GetState().CurrentGameMode == GameMode.Intro) {
			// no back button
			if (GUI.Button(new Rect (Screen.width / 2 - Screen.width / 8, Screen.height / 2 - Screen.width / 8 / (float)2.42, Screen.width / 4, Screen.width / 4 / (float)2.42), Strings.Get(Strings.Play), playButtonStyle))
			{
				// Starting the game records an analytics event and moves to the game type
				// selector.
				AnalyticsEvent.GameStart();
				GameManager.SetGameMode(GameMode.SelectGameTypeMode);
			}

			bool enabled =  GameManager.GetState().IsSoundEnabled();
			if (GUI.Button(new Rect (Screen.width - Screen.width / 11 - Screen.width / 60, Screen.width / 60, Screen.width / 11, Screen.width / 11), "", enabled ? enabledSoundButtonStyle : disabledSoundButtonStyle))
			{
				GameManager.GetState().SetSoundEnabled(!enabled);
			}

			// Shows the leaderboard UI, signing the user in first when needed; the UI opens only
			// after a successful sign-in.
			if (GUI.Button(new Rect (Screen.width - Screen.width / 11 - Screen.width / 60, Screen.width / 60 + Screen.width / 60 + Screen.width / 11, Screen.width / 11, Screen.width / 11), "", leadersButtonStyle))
			{
				if (UnityEngine.Social.localUser.authenticated) {
					UnityEngine.Social.ShowLeaderboardUI ();
				} else {
					UnityEngine.Social.localUser.Authenticate ((bool success, string result) => {
						Debug.Log("auth result: " + result);
						if (success) {
							UnityEngine.Social.ShowLeaderboardUI ();
						}
					});
				}
			}

			if (BuildConfig.EditorEnabled()) {
				// Opening the editor clears the objects already in the scene and installs an empty
				// Level named "untitled" as the current level.
				if (GUI.Button (new Rect (Screen.width - Screen.width / 11 - Screen.width / 60, Screen.width / 60 * 3 + Screen.width / 11 * 2, Screen.width / 11, Screen.width / 11), "le", editorButtonStyle)) {
					GameManager.SetGameMode (GameMode.EditorMode);
					LevelManager.RemoveExistingObjects ();
					GameManager.GetState ().currentLevel = new Level ();
					GameManager.GetState ().currentLevel.name = "untitled";
				}
			}

			// Opens the privacy policy page in the system browser; the button spans the full width
			// at the bottom of the screen.
			if (GUI.Button (new Rect (0, Screen.height - Screen.height / 10, Screen.width, (Screen.height / 11)), "Privacy policy", privacyButtonStyle)) {
				Application.OpenURL("https://privacy-policy.example/privacy.html");
			}
		}

		if (GameManager.GetState ().CurrentGameMode == GameMode.SelectGameTypeMode) {
			ShowGameTypeSelector ();
		}

		if (GameManager.GetState ().CurrentGameMode == GameMode.LevelSelector) {
			ShowLevelSelector ();
		}

		// Every screen except the intro and gameplay gets a back button in the bottom-left corner.
		// Gameplay puts a pause button in the same rectangle.
		if (GameManager.GetState().CurrentGameMode != GameMode.Intro && GameManager.GetState().CurrentGameMode != GameMode.PlayMode) {
			if (GUI.Button(new Rect (Screen.width / 100, Screen.height - Screen.width / 15 - Screen.width / 100, Screen.width / 15, Screen.width / 15), "", backButtonStyle))
			{
				OnBackPressed ();
			}
		}

		if (GameManager.GetState().CurrentGameMode == GameMode.PlayMode) {
			
			if (GUI.Button(new Rect (Screen.width / 100, Screen.height - Screen.width / 15 - Screen.width / 100, Screen.width / 15, Screen.width / 15), "", pauseButtonStyle))
			{
				GameManager.GetState().CurrentGameMenu = GameMenu.PauseDialog;
			}

			// Only the timed puzzle types show a running clock. A startLevelTime of zero means
			// timing has not begun, so the label reads 0.00.
			if (GameManager.GetState().currentGameType == GameType.InglenookSidings || GameManager.GetState().currentGameType == GameType.Timesaver) {
				float deltaTime = 0f;

				if (GameManager.GetState ().startLevelTime != 0f) {
					deltaTime = Time.time - GameManager.GetState ().startLevelTime;
				}

				GUI.Label(new Rect (Screen.width - Screen.width / 100 - Screen.width / 15 / 0.41f, Screen.height / 50, Screen.width / 15 / 0.41f, Screen.width / 15), deltaTime.ToString("0.00"), movesLabelStyle);
			}
		}
	}

	/// <summary>
	/// The mode is read once, before any change. The first branch may switch to Intro, but the
	/// second check still uses the old mode, so leaving the editor or a selector also closes a
	/// pause menu if one was open.
	/// </summary>
	private void OnBackPressed() {

		GameMode gameMode = GameManager.GetState ().CurrentGameMode;

		if (gameMode == GameMode.EditorMode || gameMode == GameMode.LevelSelector || gameMode == GameMode.SelectGameTypeMode) {
			GameManager.SetGameMode(GameMode.Intro);
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		if (gameMode == GameMode.PlayMode) {
			// In gameplay back does not leave the level; it opens the pause dialog instead.
			GameManager.GetState().CurrentGameMenu = GameMenu.PauseDialog;
		} else {
			if (GameManager.GetState().CurrentGameMenu == GameMenu.PauseDialog) {
				GameManager.GetState().CurrentGameMenu = GameMenu.Root;
			}
		}
	}

	/// <summary>
	/// Lists the file names in the user levels directory as buttons. Choosing one closes the dialog
	/// and loads it as a user level. Load resource levels copies the bundled level files into that
	/// directory, and the new entries appear on the next draw because the list is read again every
	/// call.
	/// </summary>
	private void ShowFileOpenDialog() {
		GUIStyle openStyle = new GUIStyle("button");
		openStyle.fontSize = Screen.width / 40;

		string[] locations = GameUtility.GetFileNamesAtPath (GameUtility.GetUserLevelsDir());

		GUILayout.BeginArea(new Rect(Screen.width / 4, Screen.height / 20, Screen.width / 2, Screen.height - Screen.height / 10));
		GUILayout.BeginVertical("box");

		GUILayout.Label ("Select level to open: ");

		scrollPosition = GUILayout.BeginScrollView(scrollPosition);

		for (int i = 0; i < locations.Length; i++) {
			if (GUILayout.Button(locations[i], openStyle))
			{
				GameManager.GetState().CurrentGameMenu = GameMenu.Root;
				LevelManager.LoadLevel (locations[i], LoadLevelType.User);
			}
		}

		GUILayout.EndScrollView ();

		if (GUILayout.Button("Load resource levels", openStyle))
		{
			GameUtility.CopyResourceFilesToUser ();
		}

		if (GUILayout.Button(Strings.Get(Strings.Cancel), openStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Edits _currentLevelName in a text field. OK saves the current level under that name, and
	/// both OK and Cancel close the dialog by returning the menu to Root.
	/// </summary>
	private void ShowFileSaveDialog() {
		if (openStyle == null) {
			openStyle = new GUIStyle ("button");
			openStyle.fontSize = Screen.width / 40;
		}

		GUILayout.BeginArea(new Rect(Screen.width / 4, Screen.height / 20, Screen.width / 2, Screen.height - Screen.height / 10));
		GUILayout.BeginVertical("box");

		GUILayout.Label("Save level as: ", openStyle);

		_currentLevelName = GUILayout.TextField(_currentLevelName);

		if (GUILayout.Button("OK", openStyle))
		{
			LevelManager.SaveCurrentLevel (_currentLevelName);
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		if (GUILayout.Button(Strings.Get(Strings.Cancel), openStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Three equal panels side by side, for the campaign, Inglenook Sidings and Timesaver, with
	/// four gaps of paddings across the width. With a 1600-pixel-wide screen, paddings = 40 and
	/// each panel is (1600 - 160) / 3 = 480 wide. Play buttons are paddingText wide and paddingText
	/// / 2.42 high.
	/// </summary>
	private void ShowGameTypeSelector() {
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");

		int paddings = Screen.width / 40;
		int buttonWidth = (Screen.width - paddings * 4) / 3;
		int buttonHeight = Screen.height - paddings * 6;
		int paddingText = buttonWidth - paddings * 2;
		int heightText = (int)(paddingText / (float)2.42);

		// CAMPAING START
		GUI.Box (new Rect(paddings, paddings, buttonWidth, buttonHeight), "", tutorialBackgroundStyle);

		GUI.Label (new Rect(paddings * 2, (paddings * (float)1.5), paddingText, heightText), Strings.Get(Strings.Campaing), centeredLabelStyle);
		GUI.Label (new Rect(paddings * 2 + paddings / 2, paddings * 4, paddingText - paddings, heightText), Strings.Get(Strings.CampaingDescription), centeredDescriptionLabelStyle);

		// Earned stars over the maximum, three per campaign level; for example 40 earned out of 56
		// levels shows "40/168".
		string totalStarsText = String.Format("{0}/{1}", LevelManager.GetTotalStarsCount() + "", GameConstants.TOTAL_LEVEL_COUNT * 3 + "");
		GUI.Label (new Rect(paddings * 2 + paddings / 2, paddings * 7, paddingText - paddings, heightText), totalStarsText, centeredLabelStyle);
		// The star icon's x position is shifted by half the text length in character widths of one
		// fortieth of the screen, to place it beside the centered count.
		GUI.DrawTexture (new Rect (paddings / 2 + buttonWidth / 2 - totalStarsText.Length / (float)2 * Screen.width / 40, (paddings * (float)8.65), Screen.width / 40, Screen.width / 40), oneStarAloneTexture);

		if (GUI.Button (new Rect(paddings * 2, paddings + buttonHeight - heightText / 2 - heightText / 8, paddingText, heightText), Strings.Get(Strings.Play), playGameTypeButtonStyle))
		{
			// Entering the campaign always opens the first page of the level selector.
			GameManager.SetGameMode (GameMode.LevelSelector);
			GameManager.GetState ().CurrentGameMenu = GameMenu.LevelSelectorPage1;
			GameManager.GetState ().currentGameType = GameType.Campaing;
		}
		// CAMPAING END

		// INGLENOOK SIDINGS START
		GUI.Box (new Rect(paddings * 2 + buttonWidth, paddings, buttonWidth, buttonHeight), "", tutorialBackgroundStyle);
		// The Inglenook panel is playable once IsLevelCompleted(20) is true, or always in debug
		// builds; otherwise only a disabled lock icon is drawn in the panel's center.
		if (LevelManager.IsLevelCompleted(20) || BuildConfig.IsDebug()) {
			GUI.Label (new Rect (paddings * 3 + buttonWidth, paddings * 2, paddingText, heightText), Strings.Get (Strings.InglenookSidings), centeredLabelStyle);
			GUI.Label (new Rect (paddings * 3 + buttonWidth + paddings / 2, paddings * 5, paddingText - paddings, heightText), Strings.Get (Strings.ClassicPuzzleDescription), centeredDescriptionLabelStyle);

			// GetInglenooksBestTime returns float.MaxValue when there is no record for that
			// difficulty, and then no record label is drawn.
			String bestTimeInglenooksText = LevelManager.GetInglenooksBestTime (_currentLevelComplexityInglenooks) != float.MaxValue ? LevelManager.GetInglenooksBestTime (_currentLevelComplexityInglenooks).ToString ("0.00") : null;
			if (bestTimeInglenooksText != null) {
				GUI.Label (new Rect (paddings * 3 + buttonWidth + paddings / 2, paddings * 9, paddingText - paddings, heightText), Strings.Get(Strings.Record) + ": " + bestTimeInglenooksText, centeredLabelStyle);
			}

			// The previous arrow is hidden at Easy and the next arrow at Hard, so the selection
			// cannot move past either end. Each change is saved to PlayerPrefs immediately so
			// Start restores it on the next launch.
			if (_currentLevelComplexityInglenooks != LevelComplexity.Easy) {
				if (GUI.Button (new Rect (paddings * 3 + buttonWidth, paddings * 8, Screen.width / 20, Screen.width / 20), "", backButtonStyle)) {
					_currentLevelComplexityInglenooks = _currentLevelComplexityInglenooks.GetPreviousComplexity ();
					PlayerPrefs.SetString(CHOOSED_COMPLEXITY_KEY_INGLENOOKS, _currentLevelComplexityInglenooks.ToString());
					PlayerPrefs.Save ();
				}
			}

			if (_currentLevelComplexityInglenooks != LevelComplexity.Hard) {
				if (GUI.Button(new Rect (Screen.width - buttonWidth - paddings * 3 - Screen.width / 20, paddings * 8, Screen.width / 20, Screen.width / 20), "", nextLevelButtonStyle))
				{
					_currentLevelComplexityInglenooks = _currentLevelComplexityInglenooks.GetNextComplexity ();
					PlayerPrefs.SetString(CHOOSED_COMPLEXITY_KEY_INGLENOOKS, _currentLevelComplexityInglenooks.ToString());
					PlayerPrefs.Save ();
				}
			}

			GUI.Label (new Rect (paddings * 4 + buttonWidth, paddings * 8, buttonWidth - paddings * 4, Screen.width / 20), _currentLevelComplexityInglenooks.ToLocalizedString(), centeredDescriptionLabelStyle);

			if (GUI.Button (new Rect(paddings * 3 + buttonWidth, paddings + buttonHeight - heightText / 2 - heightText / 8, paddingText, heightText), Strings.Get(Strings.Play), playGameTypeButtonStyle))
			{
				GameManager.GetState ().currentGameType = GameType.InglenookSidings;
				// The level is loaded with the chosen difficulty, and the default locomotive is
				// activated before gameplay mode starts.
				LevelManager.LoadLevel ("inglenookSidings", LoadLevelType.Resource, _currentLevelComplexityInglenooks);
				LevelManager.ActivateDefaultLoco ();
				GameManager.SetGameMode (GameMode.PlayMode);
			}
		} else {
			int padding = Screen.width / 8;
			// Disabling GUI makes the lock button inert, and re-enabling it afterwards keeps the
			// disabled state from reaching later controls.
			GUI.enabled = false;
			GUI.Button (new Rect (paddings * 2 + buttonWidth + buttonWidth / 2 - padding / 2, paddings + buttonHeight / 2 - padding / 2, padding, padding), "", lockedLevelButtonStyle);
			GUI.enabled = true;
		}
		// INGLENOOK SIDINGS END

		// TIMESAVER START
		GUI.Box (new Rect(paddings * 3 + buttonWidth * 2, paddings, buttonWidth, buttonHeight), "", tutorialBackgroundStyle);
		// Timesaver unlocks only when IsLevelCompleted(GameConstants.TOTAL_LEVEL_COUNT) is true,
		// or in debug builds.
		if (LevelManager.IsLevelCompleted (GameConstants.TOTAL_LEVEL_COUNT) || BuildConfig.IsDebug ()) {
			GUI.Label (new Rect (paddings * 4 + buttonWidth * 2, paddings * (float)1.5, paddingText, heightText), Strings.Get (Strings.Timesaver), centeredLabelStyle);
			GUI.Label (new Rect (paddings * 4 + buttonWidth * 2 + paddings / 2, paddings * 4, paddingText - paddings, heightText), Strings.Get (Strings.ClassicPuzzleDescription), centeredDescriptionLabelStyle);

			String bestTimeTimesaverText = LevelManager.GetTimesaverBestTime (_currentLevelComplexityTimesaver) != float.MaxValue ? LevelManager.GetTimesaverBestTime (_currentLevelComplexityTimesaver).ToString ("0.00") : null;
			if (bestTimeTimesaverText != null) {
				GUI.Label (new Rect (paddings * 4 + buttonWidth * 2 + paddings / 2, paddings * 10, paddingText - paddings, heightText), Strings.Get(Strings.Record) + ": " + bestTimeTimesaverText, centeredLabelStyle);
			}

			if (_currentLevelComplexityTimesaver != LevelComplexity.Easy) {
				if (GUI.Button (new Rect (paddings * 4 + buttonWidth * 2, paddings * 8, Screen.width / 20, Screen.width / 20), "", backButtonStyle)) {
					_currentLevelComplexityTimesaver = _currentLevelComplexityTimesaver.GetPreviousComplexity ();
					PlayerPrefs.SetString(CHOOSED_COMPLEXITY_KEY_TIMESAVER, _currentLevelComplexityTimesaver.ToString());
					PlayerPrefs.Save ();
				}
			}

			// Timesaver difficulty goes one step further than Inglenook: the next arrow disappears
			// only at VeryHard.
			if (_currentLevelComplexityTimesaver != LevelComplexity.VeryHard) {
				if (GUI.Button(new Rect (Screen.width - paddings * 2 - Screen.width / 20, paddings * 8, Screen.width / 20, Screen.width / 20), "", nextLevelButtonStyle))
				{
					_currentLevelComplexityTimesaver = _currentLevelComplexityTimesaver.GetNextComplexity ();
					PlayerPrefs.SetString(CHOOSED_COMPLEXITY_KEY_TIMESAVER, _currentLevelComplexityTimesaver.ToString());
					PlayerPrefs.Save ();
				}
			}

			GUI.Label (new Rect (paddings * 5 + buttonWidth * 2, paddings * 8, buttonWidth - paddings * 4, Screen.width / 20), _currentLevelComplexityTimesaver.ToLocalizedString(), centeredDescriptionLabelStyle);

			if (GUI.Button (new Rect (paddings * 4 + buttonWidth * 2, paddings + buttonHeight - heightText / 2 - heightText / 8, paddingText, heightText), Strings.Get(Strings.Play), playGameTypeButtonStyle)) {
				GameManager.GetState ().currentGameType = GameType.Timesaver;
				LevelManager.LoadLevel ("timesaver", LoadLevelType.Resource, _currentLevelComplexityTimesaver);
				LevelManager.ActivateDefaultLoco ();
				GameManager.SetGameMode (GameMode.PlayMode);
				return;
			}
		} else {
			int padding = Screen.width / 8;
			GUI.enabled = false;
			GUI.Button (new Rect (paddings * 3 + buttonWidth * 2 + buttonWidth / 2 - padding / 2, paddings + buttonHeight / 2 - padding / 2, padding, padding), "", lockedLevelButtonStyle);
			GUI.enabled = true;
		}
		// TIMESAVER END
	}

	/// <summary>
	/// Draws one page of 28 level buttons in a grid of 7 columns by 4 rows, centered on screen.
	/// Page 1 covers levels 1 to 28, and any other selector menu covers levels 29 to 56.
	/// </summary>
	private void ShowLevelSelector() {
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");

		int heightScreen = Screen.height;
		int widthScreen = Screen.width;
		int levelButtonWidth = widthScreen / 11;
		int paddings = widthScreen / 55;
		int textWidth = levelButtonWidth - levelButtonWidth / 3;
		int textHeight = (int)(textWidth * 0.31);
		int rectWidth = levelButtonWidth * 7 + paddings * 6;
		int rectHeight = levelButtonWidth * 4 + paddings * 3;
		int secondPageStep = GameManager.GetState().CurrentGameMenu == GameMenu.LevelSelectorPage1 ? 0 : 28;

		for (int i = 0; i < 7; i++) {
			for (int j = 0; j < 4; j++) {
				// Numbers run across rows: column i, row j. For example, on page 2 with i = 2 and
				// j = 1 the number is 28 + 1 + 2 + 7 = 38.
				int levelNumber = secondPageStep + 1 + i + j * 7;
				// A level is open if it is level 1, if the level before it is completed, or in
				// debug builds; GUI.enabled is set for each button so locked ones cannot be
				// clicked.
				if (levelNumber <= 1 || LevelManager.IsLevelCompleted(levelNumber - 1) || BuildConfig.IsDebug()) {
					GUI.enabled = true;
				} else {
					GUI.enabled = false;
				}

				Rect rect = new Rect ((widthScreen - rectWidth) / 2 + levelButtonWidth * i + paddings * i, (heightScreen - rectHeight) / 2 + levelButtonWidth * j + paddings * j, levelButtonWidth, levelButtonWidth);
				// Locked buttons show no number and use the lock style.
				if (GUI.Button(rect, GUI.enabled ? levelNumber + "" : "", GUI.enabled ? levelButtonStyle : lockedLevelButtonStyle)) {
					LevelManager.LoadLevel("level" + levelNumber, LoadLevelType.Resource);
					AnalyticsEvent.LevelStart(levelNumber);
					GameManager.SetGameMode (GameMode.PlayMode);
					LevelManager.ActivateDefaultLoco ();
				}

				// Earned stars are drawn under unlocked levels only: three or two stars pick their
				// textures, and any other positive count uses the one-star texture.
				if (GUI.enabled) {
					int levelStars = LevelManager.GetLevelStars (levelNumber);
					if (levelStars > 0) {
						Texture texture = null;
						if (levelStars == 3) {
							texture = threeStarTexture;
						} else if (levelStars == 2) {
							texture = twoStarTexture;
						} else {
							texture = oneStarTexture;
						}
						GUI.DrawTexture (new Rect (rect.x + levelButtonWidth / 6, rect.y + levelButtonWidth - textHeight / 3, textWidth, textHeight), texture);
					}
				}
			}
		}

		GUI.enabled = GameManager.GetState().CurrentGameMenu == GameMenu.LevelSelectorPage1 ? false : true;
		GUI.enabled = GameManager.GetState().CurrentGameMenu == GameMenu.LevelSelectorPage2 ? false : true;

		// GUI.enabled is reset to true at the end so controls drawn afterwards this frame, such as
		// the back button, remain clickable.
		GUI.enabled = true;
	}

	/// <summary>
	/// Reports completeLevelSeconds to the given leaderboard as whole milliseconds; for example
	/// 12.345 s becomes 12345. A failure while the level-complete dialog is still open clears
	/// isRecordSent, so the next draw of that dialog tries again.
	/// </summary>
	private void sendRecord(string leaderboardId) {
		UnityEngine.Social.ReportScore((long)(completeLevelSeconds * 1000), leaderboardId, (bool success) => {
			if (!success && GameManager.GetState ().CurrentGameMenu == GameMenu.LevelCompletedDialog) {
				isRecordSent = false;
			}
		});
	}

	/// <summary>
	/// Draws the end-of-level dialog. Its buttons depend on the mode and game type: the campaign
	/// gets next, retry and back-to-levels with a star rating, and the puzzles get retry and back
	/// with times and records.
	/// </summary>
	private void ShowLevelCompleteDialog() {
		// The flag is set back to true before the asynchronous send starts, so later frames do not
		// submit the same score again while the first attempt is pending.
		if (!isRecordSent) {
			isRecordSent = true;
			string leaderboardId = GameUtility.getLeaderboardId(GameManager.GetState().currentGameType, GameManager.GetState().currentLevel.levelComplexity);
			// A null leaderboard id means the game type and difficulty have no leaderboard, and
			// nothing is sent.
			if (leaderboardId != null) {
				// A user not signed in yet is signed in first, and the score is sent once that succeeds.
				if (!UnityEngine.Social.localUser.authenticated) {
					UnityEngine.Social.localUser.Authenticate ((bool success) => {
						if (success) {
							sendRecord(leaderboardId);
						}
					});
				} else {
					sendRecord(leaderboardId);
				}
			}
		}

		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");

		GUI.Box(new Rect(Screen.width / 4, Screen.height / 2 - Screen.width / 6, Screen.width / 2, Screen.width / 3), "", tutorialBackgroundStyle);
		GUI.Label (new Rect(Screen.width / (float)3.2, Screen.height / 2 - Screen.width / 6 - Screen.width / 30, Screen.width - (int) (Screen.width/(float) 1.6), Screen.width / 12), Strings.Get(Strings.LevelCompleted), centeredTitleLabelStyle);

		if (GameManager.GetState().CurrentGameMode == GameMode.PlayMode) {
			// The next-level button is shown only in the campaign and only when the level id is
			// not a multiple of 28, so it is hidden on the last level of each 28-level page.
			if (GameManager.GetState().currentLevel.id % 28 != 0 && GameManager.GetState().currentGameType == GameType.Campaing) { // Not one level / Inglenook sidings / Timesaver
				if (GUI.Button(new Rect (Screen.width / 4 + Screen.width / 16, Screen.height / 2 + Screen.width / 6 - Screen.width / 16, Screen.width / 11, Screen.width / 11), "", nextLevelButtonStyle))
				{
					// Campaign levels are loaded by the resource name "level" followed by the id,
					// so the next level is id + 1.
					LevelManager.LoadLevel("level" + (GameManager.GetState().currentLevel.id + 1), LoadLevelType.Resource);
					GameManager.SetGameMode (GameMode.PlayMode);
					LevelManager.ActivateDefaultLoco ();
					// After each of these navigation buttons an interstitial may be shown;
					// ShowBanner decides.
					ShowBanner ();
				}
			}

			// The retry button is centered when three buttons are drawn for the campaign and
			// shifted left when only two are drawn for a puzzle. The back-to-levels button's x
			// position is chosen the same way.
			if (GUI.Button(new Rect (GameManager.GetState().currentGameType == GameType.Campaing ? Screen.width / 2 - Screen.width / 11 / 2 : Screen.width / 4 + Screen.width / 8 - Screen.width / 22, Screen.height / 2 + Screen.width / 6 - Screen.width / 16, Screen.width / 11, Screen.width / 11), "", retryLevelButtonStyle))
			{
				GameManager.GetState().CurrentGameMenu = GameMenu.Root;
				// Retry reloads the current level by its name and difficulty, so a puzzle restarts
				// at the same difficulty.
				LevelManager.LoadLevel(GameManager.GetState().currentLevel.name, LoadLevelType.Resource, GameManager.GetState().currentLevel.levelComplexity);
				LevelManager.ActivateDefaultLoco ();
				ShowBanner ();
			}

			if (GUI.Button(new Rect (GameManager.GetState().currentGameType == GameType.Campaing ? Screen.width / 4 + Screen.width / 2 - Screen.width / 16 - Screen.width / 11 : Screen.width / 2 + Screen.width / 4 - Screen.width / 8 - Screen.width / 22, Screen.height / 2 + Screen.width / 6 - Screen.width / 16, Screen.width / 11, Screen.width / 11), "", toLevelsButtonStyle))
			{
				// The campaign returns to page 1 of the level selector and the puzzles return to
				// the intro. Both then load the intro resource level as the background scene.
				if (GameManager.GetState().currentGameType == GameType.Campaing) {
					GameManager.GetState().CurrentGameMenu = GameMenu.LevelSelectorPage1;
					GameManager.SetGameMode (GameMode.LevelSelector);
				} else {
					GameManager.GetState().CurrentGameMenu = GameMenu.Root;
					GameManager.SetGameMode (GameMode.Intro);
				}

				LevelManager.LoadLevel("intro", LoadLevelType.Resource);

				ShowBanner ();
			}

			if (GameManager.GetState().currentGameType == GameType.Campaing) {
				Texture texture = null;
				// Stars come from the current level's thresholds applied to the number of
				// completed steps. Any count other than 3 or 2 falls back to the one-star texture.
				int resultStarsCount = GameManager.GetState ().currentLevel.GetStarsCount (GameManager.GetState().completedSteps);
				if (resultStarsCount == 3) {
					texture = threeStarTextureCompleted;
				} else if (resultStarsCount == 2) {
					texture = twoStarTextureCompleted;
				} else {
					texture = oneStarTextureCompleted;
				}


				GUI.DrawTexture(new Rect(Screen.width / 2 - Screen.width / 4 / 2, Screen.height / 2 - Screen.height / 6, Screen.width / 4, Screen.width / 4 * (float)0.35), texture);

				GUI.Label (new Rect(Screen.width / 3 + Screen.width / (float)9.5, Screen.height / 2 + Screen.height / 50, Screen.width / 2, Screen.height / 15), Strings.Get(Strings.Level) + ": " + GameManager.GetState().currentLevel.id, leftAlignLabelStyle);
				GUI.Label (new Rect(Screen.width / 3 + Screen.width / (float)9.5, Screen.height / 2 + Screen.height / 50 + Screen.height / 15, Screen.width / 2, Screen.height / 15), Strings.Get(Strings.MovesParental) + ": " + GameManager.GetState().completedSteps, leftAlignLabelStyle);
			} else {
				// Inglenook Sidings or Timesaver
				GUI.Label (new Rect(Screen.width / (float)3.2, Screen.height / 2 - Screen.width / (float)7.5, Screen.width - (int) (Screen.width/(float) 1.6), Screen.width / 12), Strings.Get(isNewRecord ? Strings.NewRecord : Strings.TryBeatRecord), centeredLabelStyle);
				GUI.Label (new Rect(Screen.width / 3 + Screen.width / 12, Screen.height / 2 - Screen.height / 15, Screen.width / 2, Screen.height / 15), Strings.Get(Strings.YourTime) + ": " + completeLevelSeconds.ToString("0.00"), leftAlignLabelStyle);
				string recordText;
				if (GameManager.GetState().currentGameType == GameType.InglenookSidings) {
					// The record label uses the difficulty currently chosen in the selector, which
					// is the one the level was started with from that screen.
					recordText = LevelManager.GetInglenooksBestTime (_currentLevelComplexityInglenooks).ToString ("0.00");
				} else {
					recordText = LevelManager.GetTimesaverBestTime (_currentLevelComplexityTimesaver).ToString ("0.00");
				}
				GUI.Label (new Rect(Screen.width / 3 + Screen.width / 12, Screen.height / 2, Screen.width / 2, Screen.height / 15), Strings.Get(Strings.Record) + ": " + recordText, leftAlignLabelStyle);
			}
		}

		// When a level is played from the editor, OK returns to the editor and reloads the level
		// from the user files by its name.
		if (GameManager.GetState().CurrentGameMode == GameMode.PlayWhileEditingMode) {
			if (GUILayout.Button("OK"))
			{
				GameManager.SetGameMode (GameMode.EditorMode);
				GameManager.GetState().CurrentGameMenu = GameMenu.Root;
				LevelManager.LoadLevel(GameManager.GetState().currentLevel.name, LoadLevelType.User);
			}

			GUI.Label (new Rect(Screen.width / 3 + Screen.width / (float)9.5, Screen.height / 2 + Screen.height / 50 + Screen.height / 15, Screen.width / 2, Screen.height / 15), Strings.Get(Strings.MovesParental) + ": " + GameManager.GetState().completedSteps, leftAlignLabelStyle);
		}
	}

	/// <summary>
	/// Shows per-level help for campaign levels 1, 2, 3, 4 and 11 and for the Inglenook puzzle. For
	/// any other id the title and description stay null and no pictures are drawn.
	/// </summary>
	private void ShowTutorialDialog() {
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");

		Rect boxRect = new Rect(Screen.width / 8, Screen.height / 2 - Screen.width / 5, (int) (Screen.width * 0.75), (int) (Screen.width * 0.4));

		GUI.Box(boxRect, "", tutorialBackgroundStyle);

		String levelTutorialTitle = null;
		String levelTutorialDescription = null;
		Texture[] textures = null;
		if (GameManager.GetState ().currentLevel.id == 1) {
			levelTutorialTitle = Strings.Get(Strings.TutorialTitle1);
			levelTutorialDescription = Strings.Get(Strings.TutorialDescription1);
			textures = new Texture[] { tutorial1_1Texture, tutorial1_2Texture, tutorial1_3Texture } ;
		} else if (GameManager.GetState ().currentLevel.id == 2) {
			levelTutorialTitle = Strings.Get(Strings.TutorialTitle2);
			levelTutorialDescription = Strings.Get(Strings.TutorialDescription2);
			textures = new Texture[] { tutorial2_1Texture, tutorial2_2Texture } ;
		} else if (GameManager.GetState ().currentLevel.id == 3) {
			levelTutorialTitle = Strings.Get(Strings.TutorialTitle3);
			levelTutorialDescription = Strings.Get(Strings.TutorialDescription3);
			textures = new Texture[] { tutorial3_1Texture, tutorial3_2Texture } ;
		} else if (GameManager.GetState ().currentLevel.id == 4) {
			levelTutorialTitle = Strings.Get(Strings.TutorialTitle4);
			levelTutorialDescription = Strings.Get(Strings.TutorialDescription4);
			textures = new Texture[] { tutorial4_1Texture, tutorial4_2Texture, tutorial4_3Texture } ;
		} else if (GameManager.GetState ().currentLevel.id == 11) {
			levelTutorialTitle = Strings.Get (Strings.TutorialTitle11);
			levelTutorialDescription = Strings.Get (Strings.TutorialDescription11);
		} else if (GameManager.GetState ().currentLevel.id == Level.INGLENOOKSIDINGS_ID) {
			levelTutorialTitle = Strings.Get (Strings.InglenookSidings);
			levelTutorialDescription = Strings.Get (Strings.IngenookSidingsTutorial);
		}

		Rect titleRect = new Rect(Screen.width / 4, Screen.height / 2 - Screen.width / 5 - Screen.width / 30, Screen.width - Screen.width / 2, Screen.width / 12);
		GUI.Label (titleRect, levelTutorialTitle, centeredTitleLabelStyle);

		Rect descriptionRect = new Rect (Screen.width / 8 + Screen.width / 40, titleRect.yMax + Screen.width / 40, Screen.width - Screen.width / 4 - Screen.width / 20, Screen.width / 10);
		GUI.Label (descriptionRect, levelTutorialDescription, centeredDescriptionLabelStyle);

		if (GUI.Button(new Rect (Screen.width - Screen.width / 8 - Screen.width / 17, Screen.height / 2 - Screen.width / 5 - Screen.width / 30, Screen.width / 12, Screen.width / 12), "", closeButtonStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
			// The Inglenook tutorial is shown until the player has closed it once.
			if (GameManager.GetState().currentLevel.id == Level.INGLENOOKSIDINGS_ID) {
				PlayerPrefs.SetInt("INGLENOOKS_TUTORIAL_SHOWED", 1);
				PlayerPrefs.Save();
			}
		}

		// Pictures are squares sized to fit the space left between the description and the box
		// bottom, minus one twentieth of the screen width. They are centered vertically in that
		// space.
		int picturesSize = (int) (boxRect.yMax - descriptionRect.yMax) - Screen.width / 20;
		int picturesOriginY = (int) (descriptionRect.yMax + (int) ((boxRect.yMax - descriptionRect.yMax) / 2) - picturesSize / 2 - Screen.height / 70);

		// Two pictures sit on either side of the screen center. Three pictures put the second in
		// the middle and the first and third to its left and right, each separated by one
		// thirtieth of the screen width.
		if (textures != null && textures.Length == 2) {
			GUI.DrawTexture(new Rect(Screen.width / 2 - picturesSize - Screen.width / 30, picturesOriginY, picturesSize, picturesSize), textures[0]);

			GUI.DrawTexture(new Rect(Screen.width / 2 + Screen.width / 30, picturesOriginY, picturesSize, picturesSize), textures[1]);
		}

		if (textures != null && textures.Length == 3) {
			GUI.DrawTexture(new Rect(Screen.width / 2 - picturesSize / 2, picturesOriginY, picturesSize, picturesSize), textures[1]);

			GUI.DrawTexture(new Rect(Screen.width / 2 - picturesSize / 2 - picturesSize - Screen.width / 30, picturesOriginY, picturesSize, picturesSize), textures[0]);

			GUI.DrawTexture(new Rect(Screen.width / 2 + picturesSize / 2 + Screen.width / 30, picturesOriginY, picturesSize, picturesSize), textures[2]);
		}
	}

	/// <summary>
	/// Pause menu: a dimmed screen with a left sidebar a quarter of the screen wide, holding the
	/// level name and the retry, back-to-levels and sound buttons. The back button only closes the
	/// menu and resumes play.
	/// </summary>
	private void ShowPauseDialog() {
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");

		GUI.Box(new Rect(0, 0, Screen.width / 4, Screen.height), "", pauseBackgroundStyle);
		if (GUI.Button(new Rect (Screen.width / 100, Screen.height - Screen.width / 15 - Screen.width / 100, Screen.width / 15, Screen.width / 15), "", backButtonStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		// The name defaults to "Level" plus the id, and is replaced by the puzzle name for the
		// Inglenook and Timesaver ids.
		string levelName = Strings.Get(Strings.Level) + " " + GameManager.GetState().currentLevel.id;
		if (GameManager.GetState ().currentLevel.id == Level.INGLENOOKSIDINGS_ID) {
			levelName = Strings.Get(Strings.Inglenook);
		} else if (GameManager.GetState ().currentLevel.id == Level.TIMESAVER_ID) {
			levelName = Strings.Get(Strings.Timesaver);
		}

		GUI.Label(new Rect (0, Screen.width / 11, Screen.width / 4, Screen.width / 20), levelName, levelNameLabelStyle);

		if (GUI.Button(new Rect (Screen.width / 8 - Screen.width / 22, Screen.width / 6, Screen.width / 11, Screen.width / 11), "", retryLevelButtonStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
			LevelManager.LoadLevel(GameManager.GetState().currentLevel.name, LoadLevelType.Resource, GameManager.GetState ().currentLevel.levelComplexity);
			LevelManager.ActivateDefaultLoco ();
		}

		if (GUI.Button(new Rect (Screen.width / 8 - Screen.width / 22, Screen.width / 6 + Screen.width / 11 + Screen.width / 44, Screen.width / 11, Screen.width / 11), "", toLevelsButtonStyle))
		{
			// Quitting records an analytics event. It then goes to the campaign's first selector
			// page or to the game type selector, and loads the intro scene.
			AnalyticsEvent.LevelQuit(GameManager.GetState().currentLevel.id);
			if (GameManager.GetState().currentGameType == GameType.Campaing) {
				GameManager.SetGameMode (GameMode.LevelSelector);
				GameManager.GetState().CurrentGameMenu = GameMenu.LevelSelectorPage1;
			} else {
				GameManager.SetGameMode (GameMode.SelectGameTypeMode);
				GameManager.GetState().CurrentGameMenu = GameMenu.Root;
			}

			LevelManager.LoadLevel("intro", LoadLevelType.Resource);
		}

		// Sound is toggled through the game state, the same way as on the intro screen.
		bool enabled =  GameManager.GetState().IsSoundEnabled();
		if (GUI.Button(new Rect (Screen.width / 8 - Screen.width / 22, Screen.width / 6 + Screen.width / 11 * 2 + Screen.width / 44 * 2, Screen.width / 11, Screen.width / 11), "", enabled ? enabledSoundButtonStyle : disabledSoundButtonStyle))
		{
			GameManager.GetState().SetSoundEnabled(!enabled);
		}
	}

	/// <summary>
	/// Lets the editor set the step thresholds for two and three stars. Each text field keeps its
	/// previous text whenever the new input does not parse as an int, so clearing a field or typing
	/// a letter is undone at once.
	/// </summary>
	private void ShowEditLevelStarsDialog() {
		GUILayout.BeginArea(new Rect(Screen.width / 4, Screen.height / 20, Screen.width / 2, Screen.height - Screen.height / 10));
		GUILayout.BeginVertical("box");

		GUILayout.Label("Two stars steps: ");

		// The text is copied before TextField runs so a rejected edit can be rolled back.
		string previousTwoStarsText = _twoStarsText.Clone() as string;

		_twoStarsText = GUILayout.TextField(_twoStarsText);

		int twoStarsSteps;
		if (!int.TryParse(_twoStarsText, out twoStarsSteps)) {
			_twoStarsText = previousTwoStarsText;
		}

		GUILayout.Label("Three stars steps: ");

		string previousThreeStarsText = _threeStarsText.Clone() as string;

		_threeStarsText = GUILayout.TextField(_threeStarsText);

		int threeStarsSteps;
		if (!int.TryParse(_threeStarsText, out threeStarsSteps)) {
			_threeStarsText = previousThreeStarsText;
		}

		if (GUILayout.Button("OK"))
		{
			// Both texts have been kept parseable by the checks above, so they are converted and
			// stored on the current level.
			GameManager.GetState().currentLevel.threeStarsSteps = int.Parse(_threeStarsText);
			GameManager.GetState().currentLevel.twoStarsSteps = int.Parse(_twoStarsText);
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		if (GUILayout.Button(Strings.Get(Strings.Cancel)))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Rating prompt drawn when Start sets the MarketDialog menu. Close and Rate both return the
	/// menu to Root, and Rate also opens the app's store page, built from
	/// GameConstants.ANDROID_PACKAGE_ID.
	/// </summary>
	private void ShowMarketDialog() {
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");
		GUI.Box(new Rect(Screen.width / 5, Screen.height / 5, Screen.width - Screen.width / 2.5f, Screen.height - Screen.height / 2.5f), "", tutorialBackgroundStyle);
		GUI.Label (new Rect(Screen.width / 4, Screen.height / 6, Screen.width - Screen.width / 2, Screen.height - Screen.height / 3 - Screen.height / 16), Strings.Get(Strings.MarketDescription), centeredLabelStyle);
		if (GUI.Button(new Rect (Screen.width - Screen.width / 5 - Screen.width / 17, Screen.height / 2 - Screen.width / 6 - Screen.width / 30, Screen.width / 12, Screen.width / 12), "", closeButtonStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
		}

		if (GUI.Button(new Rect (Screen.width / 2 - Screen.width / 8, Screen.height / 2 + Screen.height / 6, Screen.width / 4, Screen.height / 5), Strings.Get(Strings.Rate), centeredTitleLabelStyle))
		{
			GameManager.GetState().CurrentGameMenu = GameMenu.Root;
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + GameConstants.ANDROID_PACKAGE_ID);
		}
	}

	/// <summary>
	/// Single-cell shortcut for the grid rectangle overload below.
	/// </summary>
	private Rect GetRectForPosition(int x, int y, bool fromRight) {
		return GetRectForPosition(x, y, 1, 1, fromRight);
	}

	/// <summary>
	/// Maps grid cell (x, y) to a rectangle made of cells one fifteenth of the screen wide, with
	/// gaps of one two-hundredth. On a 1500-pixel screen a cell is 100 and a gap is 7, so x = 2
	/// starts at 7 + 200 + 14 = 221, and a 2-cell width is 200 + 7 = 207. With fromRight, x is
	/// mirrored from the right edge by one cell width.
	/// </summary>
	private Rect GetRectForPosition(int x, int y, int width, int height, bool fromRight) {
		Rect rect = new Rect(Screen.width / 200 + Screen.width / 15 * x + Screen.width / 200 * x, Screen.width / 200 + Screen.width / 15 * y + Screen.width / 200 * y, Screen.width / 15 * width + Screen.width / 200 * (width - 1), Screen.width / 15 * height + Screen.width / 200 * (height - 1));
		if (fromRight) {
			rect.x = Screen.width - rect.x - Screen.width / 15;
		}
		return rect;
	}

	/// <summary>
	/// Shows an interstitial only from level id 5 onward, and only if one has finished loading. A
	/// new load is always requested afterwards, even when nothing was shown, so an ad can be ready
	/// next time.
	/// </summary>
	private void ShowBanner() {
		if (BuildConfig.AdsEnabled ()) {
			if (GameManager.GetState ().currentLevel.id < 5) {
				return;
			}

			if (banner.IsLoaded()) {
				banner.Show();
			}
			LoadBanner ();
		}
	}
}
