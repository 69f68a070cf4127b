/*
 * Saves and restores railway puzzle levels, and keeps each player's progress. Progress is stored
 * in PlayerPrefs: completion flags, star counts and best times per complexity, keyed by level id
 * or complexity name. SaveCurrentLevel writes the scene's rail segments, cars, targets, connected
 * couplings and static objects as children of one Level XML element. LoadLevel clears the scene,
 * parses that XML from Resources, the user folder or the DLC folder, and rebuilds the objects in
 * document order. Cars and connections look up segments and cars by id, so those must be created
 * first. Static lists of loaded cars, targets and terrain trees are shared with GetCars,
 * GetTargets and the terrain. In Inglenook Sidings and Timesaver games the loader also randomizes
 * car and target types or positions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using System.Xml;
using System;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.SceneManagement;


public class LevelManager : MonoBehaviour
{

	/// <summary>
	/// Cars created by ReadCar during the current load. RemoveExistingObjects clears this list, and
	/// GetCars returns it outside editor mode.
	/// </summary>
	private static List<ConcreteCarBehaviour> _cars = new List<ConcreteCarBehaviour>();
	/// <summary>
	/// Targets created by ReadCar during the current load, with the same lifetime as _cars.
	/// </summary>
	private static List<TargetBehaviour> _targets = new List<TargetBehaviour>();
	/// <summary>
	/// Pool of car types still free for Inglenook cars. Each drawn type is removed, so no two
	/// non-loco cars share a type.
	/// </summary>
	private static List<CarType> _carTypesForRandomInglenooks;
	/// <summary>
	/// Pool of target types still free for Inglenook targets, refilled with the same eight types at
	/// the start of each Inglenook load.
	/// </summary>
	private static List<CarType> _targetTypesForRandomInglenooks;
	/// <summary>
	/// Car types drawn for Inglenook cars, in draw order. The first target picks from the last four
	/// of these.
	/// </summary>
	private static List<CarType> _carTypesForInglenooksAdded;
    /// <summary>
    /// Targets kept so far in the current Inglenook load. It is compared against the complexity's
    /// target count, and extra target elements are skipped.
    /// </summary>
    private static int _inglenooksTargetsAdded = 0;	

	/// <summary>
	/// Trees collected from terrain-type static objects while loading. LoadLevel pushes them into
	/// the terrain once parsing ends.
	/// </summary>
	private static List<TreeInstance> _trees = new List<TreeInstance>();

	public static void SetCurrentLevelAsCompleted ()
	{
		if (GameManager.GetState ().currentGameType == GameType.InglenookSidings || GameManager.GetState ().currentGameType == GameType.Timesaver) {
			// Elapsed play time. For example, with a start at 12.5 s and a current time of 95.0 s,
			// the result is 82.5 s.
			float time = Time.time - GameManager.GetState ().startLevelTime;
			GameGUI.completeLevelSeconds = time;
			GameGUI.isRecordSent = false;

			AnalyticsEvent.LevelComplete (GameManager.GetState ().currentLevel.id, 
				GameManager.GetState ().currentGameType.ToString().ToLower(),
				new Dictionary<string,object>() {
					{ "time", time }
				});


			if (GameManager.GetState ().currentGameType == GameType.InglenookSidings) {
				// The record is kept per complexity, so an Easy time never competes with a Hard
				// one.
				GameGUI.isNewRecord = SetInglenooksBestTime (time, GameManager.GetState ().currentLevel.levelComplexity);
			} else {
				GameGUI.isNewRecord = SetTimesaverBestTime (time, GameManager.GetState ().currentLevel.levelComplexity);
			}
		} else {

			AnalyticsEvent.LevelComplete (GameManager.GetState ().currentLevel.id, null, null);

			// IsLevelCompleted only checks that this key exists, so the stored value 1 itself is
			// never read.
			PlayerPrefs.SetInt ("LVL_COMPLETED_" + GameManager.GetState ().currentLevel.id, 1);
			// The star count comes from the steps taken. SetCurrentLevelStars stores it only if it
			// beats the saved count.
			SetCurrentLevelStars (GameManager.GetState ().currentLevel.GetStarsCount (GameManager.GetState ().completedSteps));
			PlayerPrefs.Save ();
		}
	}

	public static bool IsLevelCompleted (int levelId)
	{		
		return PlayerPrefs.HasKey ("LVL_COMPLETED_" + levelId);
	}

	public static void SetCurrentLevelStars (int stars)
	{		
		// Stars only ever go up. With 2 stored, 3 is saved; with 3 stored, 1 returns early. A
		// missing key reads as 0, so any positive first result is saved.
		if (GetLevelStars (GameManager.GetState ().currentLevel.id) >= stars) {
			return;
		}
		PlayerPrefs.SetInt ("LVL_STARS_" + GameManager.GetState ().currentLevel.id, stars);
		PlayerPrefs.Save ();
	}

	public static int GetLevelStars (int levelId)
	{		
		string key = "LVL_STARS_" + levelId;
		if (PlayerPrefs.HasKey (key)) {
			return PlayerPrefs.GetInt (key);
		} 
		return 0;
	}

	public static int GetTotalStarsCount ()
	{
		int count = 0;
		// Level ids are expected to run from 1 to TOTAL_LEVEL_COUNT inclusive. Unplayed levels add
		// 0.
		for (int i = 1; i <= GameConstants.TOTAL_LEVEL_COUNT; i++) {
			count += GetLevelStars (i);
		}
		return count;
	}

	public static float GetInglenooksBestTime (LevelComplexity complexity)
	{		
		string key = "INGLENOOKS_RECORD_" + complexity.ToString ();
		if (PlayerPrefs.HasKey (key)) {
			return PlayerPrefs.GetFloat (key);
		} 
		// With no record, float.MaxValue is returned, so any finite completion time beats it.
		return float.MaxValue;
	}

	public static bool SetInglenooksBestTime (float newRecord, LevelComplexity complexity)
	{		
		string key = "INGLENOOKS_RECORD_" + complexity.ToString ();		
		float oldRecord = GetInglenooksBestTime (complexity);

		// With no record, the old value is MaxValue and any time wins. With 90.2 stored and a new
		// time of 75.0, 75.0 is saved and true is returned. A stored value of 0 or below is never
		// replaced.
		if (oldRecord > 0 && oldRecord > newRecord) {
			PlayerPrefs.SetFloat (key, newRecord);
			return true;
		}
		return false;
	}

	public static float GetTimesaverBestTime (LevelComplexity complexity)
	{		
		string key = "TIMESAVER_RECORD_" + complexity.ToString ();
		if (PlayerPrefs.HasKey (key)) {
			return PlayerPrefs.GetFloat (key);
		} 
		return float.MaxValue;
	}

	public static bool SetTimesaverBestTime (float newRecord, LevelComplexity complexity)
	{		
		string key = "TIMESAVER_RECORD_" + complexity.ToString ();		
		float oldRecord = GetTimesaverBestTime (complexity);

		// Same rule as the Inglenook record, but under the TIMESAVER_RECORD_ key.
		if (oldRecord > 0 && oldRecord > newRecord) {
			PlayerPrefs.SetFloat (key, newRecord);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Сохраняет уровень с указанным имененем
	/// </summary>
	public static void SaveCurrentLevel (string levelName)
	{
		Debug.Log ("Save level: " + levelName);
		// FileMode.Create creates or overwrites the file in the user levels folder.
		// Encoding.Unicode writes UTF-16.
		XmlTextWriter levelWriter = new XmlTextWriter(new FileStream(Path.Combine(GameUtility.GetUserLevelsDir(), levelName), FileMode.Create), Encoding.Unicode);
		levelWriter.WriteStartElement("Level");
		// The two step thresholds sit on the root element, and LoadLevel(XmlTextReader) reads them
		// back from there.
		levelWriter.WriteAttributeString ("twoStars", GameManager.GetState ().currentLevel.twoStarsSteps.ToString ());
		levelWriter.WriteAttributeString ("threeStars", GameManager.GetState ().currentLevel.threeStarsSteps.ToString ());

		// Segments are written first, because on load each car point resolves its segment by id
		// and each connection resolves its cars by id.
		RailSegmentBehaviour[] segments = GameObject.FindObjectsOfType<RailSegmentBehaviour>();
		foreach (var item in segments) {
			WriteSegment(levelWriter, item);
		}

		ConcreteCarBehaviour[] cars = GameObject.FindObjectsOfType<ConcreteCarBehaviour>();
		foreach (var item in cars) {
			WriteCar(levelWriter, item);
		}
		TargetBehaviour[] targets = UnityEngine.Object.FindObjectsOfType<TargetBehaviour>();
		// Targets go through WriteCar too. It emits a "target" element instead of "car" when
		// isTarget is set.
		foreach (var item in targets) {
			WriteCar(levelWriter, item);
		}
		CarConnection[] connections = UnityEngine.Object.FindObjectsOfType<CarConnection>();
		foreach(var item in connections){
			// Only couplings that are currently connected are saved.
			if (item.IsConnected()) {
				WriteCarConnection(levelWriter, item);
			}
		}
		StaticGameObjectBahaviour[] statics = UnityEngine.Object.FindObjectsOfType<StaticGameObjectBahaviour>();
		foreach (var item in statics) {
			WriteStaticObject (levelWriter, item);
		}
		levelWriter.WriteEndElement();
		// The file content is complete only after this close. The element order is segments, cars,
		// targets, connections, statics.
		levelWriter.Close();

		// After saving, the current level goes under the name it was saved as.
		GameManager.GetState().currentLevel.name = levelName;
	}	

	/// <summary>
	/// Загружает уровень с указанным имененем из папки и уровней пользователя
	/// </summary>		
	public static void LoadLevel(string levelName, LoadLevelType loadLevelType)
	{
		// Levels loaded without a complexity default to Easy.
		LoadLevel(levelName, loadLevelType, LevelComplexity.Easy);
	}

    /// <summary>
    /// Загружает уровень с указанным именем и заданной сложностью из папки и уровней пользователя
    /// </summary>		
    public static void LoadLevel(string levelName, LoadLevelType loadLevelType, LevelComplexity levelComplexity)
    {
        Debug.Log("Load level: " + levelName);
		// Running instructions are stopped and the old objects destroyed before anything new is
		// created.
		LevelInstructionsExecutor.StopAllInstructions ();
        RemoveExistingObjects();
		// Outside editor mode, ReadSegment and ReadStaticObject put batchable geometry under this
		// new parent. RemoveExistingObjects has already destroyed the previous parent, so it must
		// run before this assignment replaces it.
		GameObject statics = new GameObject ();
		statics.AddComponent<CombineChildren> ();
		GameManager.GetInstance ().parentStaticObject = statics;
		XmlTextReader levelReader;
        if (loadLevelType == LoadLevelType.Resource)
        {
            // Resource levels come from Resources/Levels as TextAsset bytes. User levels come from
            // the user folder, and any other type from the DLC folder.
            TextAsset textAsset = Resources.Load<TextAsset>("Levels/" + levelName);
			Debug.Log("TextAsset: " + textAsset.name);
			levelReader = new XmlTextReader(new MemoryStream(textAsset.bytes));
		}
        else
        {
			string path;
			if(loadLevelType == LoadLevelType.User){
				path = Path.Combine (GameUtility.GetUserLevelsDir (), levelName);
			}else{
				path = Path.Combine (GameUtility.GetDLCLevelsDir (), levelName);
			}
			levelReader = new XmlTextReader(new FileStream(path, FileMode.Open));
        }

        // A fresh Level is set up before parsing, because the parser writes star thresholds into
        // it. ReadCar reads levelComplexity for the Inglenook target count.
        GameManager.GetState().currentLevel = new Level();
        GameManager.GetState().currentLevel.name = levelName;
        GameManager.GetState().completedSteps = 0;
        GameManager.GetState().startLevelTime = 0;
        GameManager.GetState().currentLevel.levelComplexity = levelComplexity;
        // Disposing the reader here also covers the case where parsing throws before the inner
        // LoadLevel closes it.
        using (levelReader)
        {
            LoadLevel(levelReader);
        }
		// Every static object in the scene is locked once loading has finished.
		foreach (var item in UnityEngine.Object.FindObjectsOfType<StaticGameObjectBahaviour>()) {
			item.IsLocked = true;
		}

		GameMode mode = GameManager.GetState ().CurrentGameMode;
		// The trees gathered during parsing replace the terrain's tree instances, and Flush
		// applies them.
		GameManager.GetInstance().terrain.terrainData.treeInstances = _trees.ToArray();
		GameManager.GetInstance ().terrain.Flush ();
        // Level names select special handling. For the intro outside editor mode, arrows are
        // hidden and one executor component is added per instruction sequence. The intro id is set
        // and the throttle hidden in every mode.
        if (levelName == "intro")
        {
			if (mode != GameMode.EditorMode) {
				Debug.Log("Start executing instructions!");
				RailSegmentBehaviour[] railSegments = UnityEngine.Object.FindObjectsOfType<RailSegmentBehaviour>();
				for (int i = 0; i < railSegments.Length; i++)
				{
					railSegments[i].HideArrows();
				}
				List<List<LevelIntruction>> intructions = LevelIntruction.CreateLevelInstrucionsForIntro();
				for (int i = 0; i < intructions.Count; i++)
				{
					GameManager.GetInstance().gameObject.AddComponent<LevelInstructionsExecutor>().ExecuteInstructions(intructions[i], true);
				}
			}
			GameManager.GetState().currentLevel.id = Level.INTRO_ID;
			GameManager.GetThrottle().Hide();
		
			return;
        }
        if (levelName == "inglenookSidings")
        {
			GameManager.GetState().currentLevel.id = Level.INGLENOOKSIDINGS_ID;

			return;
        }
        if (levelName == "timesaver")
        {
			GameManager.GetState().currentLevel.id = Level.TIMESAVER_ID;
			// Timesaver cars and targets are trimmed and shuffled only outside editor mode, so the
			// editor keeps the layout as written.
			if (mode != GameMode.EditorMode) {
				SetTimesaverComplexity (levelComplexity);
				RandomizeTimesaver ();
			}
			return;
        }
		if (loadLevelType == LoadLevelType.Resource){ 
	        // Resource level names carry their id, so "level12" gives 12. A name that leaves
	        // non-digits after the replace throws FormatException. User and DLC levels keep the id
	        // that new Level() gives them.
	        int id = Int32.Parse(levelName.Replace("level", ""));		
	        GameManager.GetState().currentLevel.id = id;
		}
    }

	public static void ActivateDefaultLoco()
	{
		// The first Loco or Loco2 in GetCars order becomes the controlled car. If there is no
		// loco, nothing changes.
		List<ConcreteCarBehaviour> cars = GetCars();
		foreach (ConcreteCarBehaviour item in cars) {
			if (item.GetCarType () == CarType.Loco || item.GetCarType () == CarType.Loco2) {
				GameManager.GetState ().currentControlledCar = item;
				Transform loco = item.transform.Find("Smoke");
				if (loco != null) {
					// The smoke only turns on when the loco has a child named "Smoke" holding a
					// ParticleSystem.
					loco.gameObject.GetComponent<ParticleSystem>().enableEmission = true;
				}
				break;
			}
		}
	}

    /// <summary>
    /// Загружает уровень из XML файла
    /// </summary>	
    private static void LoadLevel(XmlTextReader reader)
    {	
		// A null XmlResolver stops the reader from resolving external DTDs or entities.
		reader.XmlResolver = null;
		// Inglenook pools are rebuilt on every load, so randomization starts fresh for each level.
		if (GameManager.GetState().currentGameType == GameType.InglenookSidings) {
			_inglenooksTargetsAdded = 0;
			_carTypesForRandomInglenooks = new List<CarType> {CarType.Fridge, CarType.Half, CarType.Hopper, CarType.Open, CarType.Pass, CarType.Platform, CarType.Tank, CarType.Wood};
			_targetTypesForRandomInglenooks = new List<CarType> {CarType.Fridge, CarType.Half, CarType.Hopper, CarType.Open, CarType.Pass, CarType.Platform, CarType.Tank, CarType.Wood};
			_carTypesForInglenooksAdded = new List<CarType>();
		}

        while (reader.Read())
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    {                        
                        // Both thresholds are optional. A missing attribute leaves the Level's
                        // value unchanged.
                        if (reader.Name == "Level")
                        {                            
                            if (reader.MoveToAttribute("twoStars")) {
                                GameManager.GetState().currentLevel.twoStarsSteps = int.Parse(reader.Value);
                            }
                            if (reader.MoveToAttribute("threeStars")) {
                                GameManager.GetState().currentLevel.threeStarsSteps = int.Parse(reader.Value);
                            }
                        }
                        if (reader.Name == "railSegment")
                        {                            
                            ReadSegment(reader);
                        }
                        if (reader.Name == "car")
                        {
							// A car, target or connection that fails to parse is logged and
							// skipped, and parsing goes on. Segment and static-object errors
							// escape LoadLevel instead. For example, once the eight Inglenook car
							// types are used up, a further non-loco car's pool index fails and is
							// logged here.
							try {
								ReadCar (reader, false);
							} catch (Exception e) {
								Debug.Log (e.Message);
							}
						}
						if (reader.Name == "target")
						{
							try {
								ReadCar (reader, true);
							} catch (Exception e) {
								Debug.Log (e.Message);
							}
						}
						if (reader.Name == "carConnection")
						{
							try {
								ReaderCarConnection (reader);
							} catch (Exception e) {
								Debug.Log (e.Message);
							}
						}
						if (reader.Name == "staticObject")
						{
							ReadStaticObject (reader);
						}
                        break;
                    }

            }
        }
        reader.Close();
		// Called only after all objects, with their saved ids, exist.
		BaseGameObjectBehaviuor.UpdateNextId();
		CarConnection.ShowAllConnections ();
    }
		
	public static List<ConcreteCarBehaviour> GetCars()
	{
		// In editor mode the list is rebuilt from the scene on every call. Otherwise the shared
		// _cars instance is returned, so changes made by callers change the loader's state.
		if (GameManager.GetState().CurrentGameMode == GameMode.EditorMode) {
			return new List<ConcreteCarBehaviour>(
				UnityEngine.Object.FindObjectsOfType<ConcreteCarBehaviour>()
			);
		}
		return _cars;
	}

	public static List<TargetBehaviour> GetTargets()
	{
		// Same rule as GetCars, applied to targets.
		if (GameManager.GetState().CurrentGameMode == GameMode.EditorMode) {
			return new List<TargetBehaviour>(
				UnityEngine.Object.FindObjectsOfType<TargetBehaviour>()
			);
		}
		return _targets;
	}

	/// <summary>
	/// The static lists and terrain trees are cleared first. Then every BaseGameObjectBehaviuor
	/// except the throttle's object is disabled, given OnDestroy and destroyed.
	/// </summary>
	public static void RemoveExistingObjects(){
		_trees.Clear ();
		_cars.Clear ();
		_targets.Clear ();
		Terrain.activeTerrain.terrainData.treeInstances = _trees.ToArray();
		Terrain.activeTerrain.Flush ();

		GameObject.Destroy (GameManager.GetInstance ().parentStaticObject);

		BaseGameObjectBehaviuor[] objects = UnityEngine.Object.FindObjectsOfType<BaseGameObjectBehaviuor>();
		foreach (var item in objects) {
			if (item.gameObject.GetComponent<ThrottleBehaviour>() == null) {
				// Destroy only takes effect at the end of the frame, so within this LoadLevel call
				// the old objects still appear in FindObjectsOfType. Disabling them lets
				// IsCarDestroyed filter them out.
				item.enabled = false;
				item.OnDestroy ();
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
	}

	private static void WriteStandartAttributes(XmlTextWriter writer, GameObject gameObject){
		// Only id, x, z and yaw are stored. The height is not saved, and ReadStandartAttributes
		// puts objects back at y = 0. The invariant culture keeps a '.' decimal separator
		// regardless of locale.
		writer.WriteAttributeString("id", gameObject.GetComponent<BaseGameObjectBehaviuor>().GetId().ToString());
		writer.WriteAttributeString("x", gameObject.transform.position.x.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("z", gameObject.transform.position.z.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("rotation", gameObject.transform.localRotation.eulerAngles.y.ToString(CultureInfo.InvariantCulture));
	}

	private static void InitGameObject(GameObject gameObject){
		// Puts the object at the origin and clears yaw and roll while keeping its x tilt, before
		// its rails are built.
		gameObject.transform.position = new Vector3(0, 0, 0);
		gameObject.transform.rotation = Quaternion.Euler(new Vector3(gameObject.transform.eulerAngles.x, 0, 0));
	}

	private static void ReadStandartAttributes(XmlTextReader reader, GameObject gameObject){
		// Needs all four attributes. The object is rotated before it is positioned.
		reader.MoveToAttribute("id");
		int id = int.Parse(reader.Value);
		gameObject.GetComponent<BaseGameObjectBehaviuor>().SetId(id);
		reader.MoveToAttribute("x");
		float x = float.Parse(reader.Value, CultureInfo.InvariantCulture);
		reader.MoveToAttribute("z");
		float z = float.Parse(reader.Value, CultureInfo.InvariantCulture);
		reader.MoveToAttribute("rotation");
		float rotation = float.Parse(reader.Value, CultureInfo.InvariantCulture);
		gameObject.GetComponent<BaseGameObjectBehaviuor>().Rotate(rotation);
		gameObject.transform.position = new Vector3(x, 0, z);
	}

	private static void WriteSegment(XmlTextWriter writer, RailSegmentBehaviour segment){
		writer.WriteStartElement("railSegment");
		writer.WriteAttributeString("type", segment.GetSegmentType().ToString());
		writer.WriteAttributeString("activeRail", segment.GetActiveRailIndex().ToString());         
		WriteStandartAttributes(writer, segment.gameObject);
		writer.WriteEndElement();
	}

	private static void ReadSegment(XmlTextReader reader){
		reader.MoveToAttribute("type");
		string type = reader.Value;
		// The type string selects both the enum value and the prefab; for example "Curved" loads
		// Prefabs/segment_curved.
		RailSegmenType railSegmenType = (RailSegmenType)Enum.Parse (typeof(RailSegmenType), type);
		GameObject segment = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/segment_" + type.ToLower ()));
		if (GameManager.GetState ().CurrentGameMode != GameMode.EditorMode) {
			// Outside editor mode, only Curved and Straight segments are placed under the batching
			// parent.
			if (railSegmenType == RailSegmenType.Curved || railSegmenType == RailSegmenType.Straight) {
				segment.transform.parent = GameManager.GetInstance ().parentStaticObject.transform;
			}
		}
		InitGameObject(segment);
		segment.GetComponent<RailSegmentBehaviour>().CreateRails(railSegmenType);
		ReadStandartAttributes(reader, segment);
		segment.GetComponent<RailSegmentBehaviour>().UpdateRails();
		segment.isStatic = true;
		reader.MoveToAttribute("activeRail");
		int activeRail = int.Parse(reader.Value);
		// Switch is called until the active rail index matches the saved one. The active rail must
		// be restored before cars are read, because point states refer to its endpoints.
		while (activeRail != segment.GetComponent<RailSegmentBehaviour>().GetActiveRailIndex()) {
			segment.GetComponent<RailSegmentBehaviour>().Switch();
		}
	}

	private static void WriteCar(XmlTextWriter writer, CarBehaviour car){
		if (car.isTarget) {
			writer.WriteStartElement ("target");
		} else {
			writer.WriteStartElement ("car");
		}
		writer.WriteAttributeString("id", car.GetId().ToString());
		writer.WriteAttributeString ("type", car.GetCarType ().ToString ());

		writer.WriteStartElement ("frontPoint");
		WriteCarPointState(writer, car.GetFrontPoint());
		writer.WriteEndElement ();

		writer.WriteStartElement ("backPoint");
		WriteCarPointState(writer, car.GetBackPoint());
		writer.WriteEndElement ();

		writer.WriteStartElement ("centerPoint");
		WriteCarPointState(writer, car.GetCenterPoint());
		writer.WriteEndElement ();

		writer.WriteEndElement ();
	}

	private static void WriteCarPointState(XmlWriter writer, CarPointState point){		
		writer.WriteAttributeString ("segmentId", point.segment.GetId ().ToString ());
		// The endpoint is written as 1 if it is point1 of the active rail, else 2.
		// ReadCarPointState maps it back against the active rail as restored by ReadSegment.
		writer.WriteAttributeString ("basePoint", point.basePoint == point.segment.GetActiveRail ().point1 ? "1" : "2");
		writer.WriteAttributeString ("distance", point.distance.ToString (CultureInfo.InvariantCulture));
	}

	private static void ReadCar(XmlTextReader reader, bool isTarget){
		reader.MoveToAttribute("id");
		int id = int.Parse (reader.Value);
		reader.MoveToAttribute("type");
		string type = reader.Value;
		CarType carType = (CarType)Enum.Parse (typeof(CarType), type);
		GameObject car = null;
		// For Inglenook, each non-loco car gets a random unused type in place of the saved one,
		// and that type is logged in _carTypesForInglenooksAdded.
		if (!isTarget) {
			if (GameManager.GetState ().currentGameType == GameType.InglenookSidings) {
				if (carType != CarType.Loco && carType != CarType.Loco2) {
					carType = _carTypesForRandomInglenooks[UnityEngine.Random.Range(0, _carTypesForRandomInglenooks.Count)];
					type = carType.ToString();
					_carTypesForRandomInglenooks.Remove(carType);
					_carTypesForInglenooksAdded.Add(carType);
				}
			}	
			car = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/car_" + type.ToLower ()));
			_cars.Add(car.GetComponent<ConcreteCarBehaviour> ());
		} else {
			// target
			if (GameManager.GetState().currentGameType == GameType.InglenookSidings && carType != CarType.Loco && carType != CarType.Loco2) {

				// Only the complexity's number of targets is kept. Later target elements are
				// skipped.
				if (_inglenooksTargetsAdded < GameManager.GetState().currentLevel.levelComplexity.GetInglenooksTargetsCount()) {
					if (_inglenooksTargetsAdded == 0) {
						//first random target should be similiar to random car(last four added)
						int n = UnityEngine.Random.Range(1, 5);
						carType = _carTypesForInglenooksAdded[_carTypesForInglenooksAdded.Count - n]; 
					} else {
						carType = _targetTypesForRandomInglenooks[UnityEngine.Random.Range(0, _targetTypesForRandomInglenooks.Count)];
					}
					_inglenooksTargetsAdded++;
					type = carType.ToString();
					// Removing the drawn type keeps later targets from repeating it.
					_targetTypesForRandomInglenooks.Remove(carType);
				} else {
                    //skip reading additional targets
                    reader.ReadToFollowing ("frontPoint");
					reader.ReadToFollowing ("backPoint");
					reader.ReadToFollowing ("centerPoint");
					return;
				}
			}	
			car = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/target_" + type.ToLower ()));
			_targets.Add(car.GetComponent<TargetBehaviour> ());
		} 
		car.GetComponent<CarBehaviour> ().SetId (id);
		car.GetComponent<CarBehaviour> ().SetType(carType);

		// Point elements are read in document order: frontPoint, backPoint, centerPoint.
		reader.ReadToFollowing ("frontPoint");
		CarPointState centerPoint = ReadCarPointState (reader);
		reader.ReadToFollowing ("backPoint");
		CarPointState frontPoint = ReadCarPointState (reader);
		reader.ReadToFollowing ("centerPoint");
		CarPointState backPoint = ReadCarPointState (reader);
		car.GetComponent<CarBehaviour> ().SetPoints (centerPoint, frontPoint, backPoint);
	}

	/// <summary>
	/// The segment id must belong to a segment already created earlier in the file.
	/// </summary>
	private static CarPointState ReadCarPointState(XmlReader reader){
		reader.MoveToAttribute ("segmentId");
		int segmentId = int.Parse (reader.Value);
		reader.MoveToAttribute ("basePoint");
		int basePoint = int.Parse (reader.Value);
		reader.MoveToAttribute ("distance");
		float distance = float.Parse (reader.Value, CultureInfo.InvariantCulture);

		CarPointState point = new CarPointState ();
		point.segment = GameUtility.GetRailSegmentById (segmentId);
		point.distance = distance;
		// 1 selects point1 of the segment's active rail, and any other number selects point2.
		point.basePoint = basePoint == 1 ? point.segment.GetActiveRail ().point1 : point.segment.GetActiveRail().point2; 
		point.UpdatePosition ();

		return point;
	}

	private static void WriteCarConnection(XmlWriter writer, CarConnection connection){
		writer.WriteStartElement ("carConnection");
		writer.WriteAttributeString ("firstCar", connection.firstCar.GetId().ToString());
		writer.WriteAttributeString ("secondCar", connection.secondCar.GetId().ToString());
		// Each end is stored as "front" or "back" by comparing it with the car's front point.
		writer.WriteAttributeString ("firstCarPoint", connection.firstCar.GetFrontPoint () == connection.firstCarPoint ? "front" : "back");
		writer.WriteAttributeString ("secondCarPoint", connection.secondCar.GetFrontPoint () == connection.secondCarPoint ? "front" : "back");
		writer.WriteEndElement ();
	}

	private static void ReaderCarConnection(XmlReader reader){
		reader.MoveToAttribute ("firstCar");
		// Both cars must already be loaded, since they are looked up by the ids written in
		// WriteCarConnection.
		CarBehaviour firstCar = GameUtility.GetCarById (int.Parse (reader.Value));
		reader.MoveToAttribute ("secondCar");
		CarBehaviour secondCar = GameUtility.GetCarById (int.Parse (reader.Value));
		reader.MoveToAttribute ("firstCarPoint");
		// Any value other than "front" selects the back point.
		CarPointState firstCarPoint = reader.Value == "front" ? firstCar.GetFrontPoint () : firstCar.GetBackPoint ();
		reader.MoveToAttribute ("secondCarPoint");
		CarPointState secondCarPoint = reader.Value == "front" ? secondCar.GetFrontPoint () : secondCar.GetBackPoint ();

		CarConnection.CreateConnection (firstCar, secondCar, firstCarPoint, secondCarPoint, true, false);
	}

	private static void WriteStaticObject(XmlTextWriter writer, StaticGameObjectBahaviour st){
        writer.WriteStartElement("staticObject");
        writer.WriteAttributeString("type", st.staticObjectType.ToString());
        WriteStandartAttributes(writer, st.gameObject);
		writer.WriteEndElement();
	}

	private static void ReadStaticObject(XmlTextReader reader){
		reader.MoveToAttribute("type");
		string type = reader.Value;
		StaticObjectType ObjectType = (StaticObjectType)Enum.Parse (typeof(StaticObjectType), type);
		// Outside editor mode, terrain-type objects become terrain trees rather than GameObjects.
		// In editor mode they stay editable objects.
		if (GameManager.GetState ().CurrentGameMode != GameMode.EditorMode && StaticGameObjectBahaviour.IsTerrainObject (ObjectType)) {         
			TreeInstance tree = new TreeInstance ();
			tree.prototypeIndex = StaticGameObjectBahaviour.GetTerrainPrototype (ObjectType);
			tree.color = Color.white;
			tree.lightmapColor = Color.white;
			StaticGameObjectBahaviour.GetTerrainScale (ObjectType);
			tree.heightScale = 1f;
			tree.widthScale = 1f;

			reader.MoveToAttribute("id");
			reader.MoveToAttribute("x");
			float x = float.Parse(reader.Value, CultureInfo.InvariantCulture);
			reader.MoveToAttribute("z");
			float z = float.Parse(reader.Value, CultureInfo.InvariantCulture);
			reader.MoveToAttribute("rotation");
			float r = float.Parse(reader.Value, CultureInfo.InvariantCulture);
			Vector3 pos = new Vector3 (x, 0, z);
			Terrain terrain = GameManager.GetInstance().terrain;
			// World x and z are turned into normalized terrain coordinates, measured from the
			// terrain centre. For example, on a terrain 1000 units wide, x = -250 gives (-250 +
			// 500) / 1000 = 0.25.
			pos.x += terrain.terrainData.size.x * 0.5f;
			pos.z += terrain.terrainData.size.z * 0.5f;
			pos.x /= terrain.terrainData.size.x;
			pos.z /= terrain.terrainData.size.z;
			tree.position = pos;
			_trees.Add (tree);
		} else {
            GameObject gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/" + StaticGameObjectBahaviour.GetPrefabName(ObjectType)));
            // Only object types that support static batching go under the batching parent, and
            // only outside editor mode.
            if (GameManager.GetState().CurrentGameMode != GameMode.EditorMode && StaticGameObjectBahaviour.IsSupportStaticBatching(ObjectType)) {
                gameObject.transform.parent = GameManager.GetInstance().parentStaticObject.transform;            
            }
            gameObject.isStatic = true;
            gameObject.GetComponent<StaticGameObjectBahaviour>().staticObjectType = ObjectType;
            ReadStandartAttributes(reader, gameObject);
		}
	}

	private static void SetTimesaverComplexity(LevelComplexity complexity)
	{
		int carsToRemove = complexity.GetTimesaverCarsToRemove ();
		// Below VeryHard, the Pass car is always removed. Open, Fridge and Loco are kept out of
		// the random pool, and carsToRemove other cars are destroyed together with their matching
		// targets.
		if (complexity != LevelComplexity.VeryHard) {
			List<ConcreteCarBehaviour> cars = new List<ConcreteCarBehaviour> (
				UnityEngine.Object.FindObjectsOfType<ConcreteCarBehaviour> ()
			);
			// Drops the disabled cars of the previous level, which FindObjectsOfType still returns
			// because Destroy is deferred.
			cars.RemoveAll (IsCarDestroyed);

			ConcreteCarBehaviour auxiliary = GameUtility.GetCarByType (CarType.Pass);
			_cars.Remove (auxiliary);
			Destroy (auxiliary.gameObject);
			cars.Remove (auxiliary);

			cars.Remove (GameUtility.GetCarByType (CarType.Open));
			cars.Remove (GameUtility.GetCarByType (CarType.Fridge));
			cars.Remove (GameUtility.GetCarByType (CarType.Loco));
			for (int i = 0; i < carsToRemove; i++) {
				ConcreteCarBehaviour carToRemove = cars [UnityEngine.Random.Range (0, cars.Count)];
				_cars.Remove (carToRemove);
				Destroy (carToRemove.gameObject);
				Destroy (GameUtility.GetTargetByType (carToRemove.GetCarType ()).gameObject);
				// Each removed car leaves the pool, so the next draw picks a different car. For
				// example, with carsToRemove = 2, two distinct cars are removed.
				cars.Remove (carToRemove);
			}
		}
	}

	private static void RandomizeTimesaver()
	{		
		List<TargetBehaviour> targets = new List<TargetBehaviour> (
			UnityEngine.Object.FindObjectsOfType<TargetBehaviour> ()
		);
		targets.RemoveAll (IsCarDestroyed);

		// The Open and Fridge targets each swap positions with a distinct, randomly chosen other
		// target.
		TargetBehaviour openTarget = GameUtility.GetTargetByType (CarType.Open);
		TargetBehaviour fridgeTarget = GameUtility.GetTargetByType (CarType.Fridge);
		targets.Remove (openTarget);
		targets.Remove (fridgeTarget);

		TargetBehaviour newTarget1 = targets [UnityEngine.Random.Range (0, targets.Count)];
		// Removing newTarget1 before the second draw ensures the two swaps use different targets.
		targets.Remove (newTarget1);
		TargetBehaviour newTarget2 = targets [UnityEngine.Random.Range (0, targets.Count)];
		SwapTargets(openTarget, newTarget1);
		SwapTargets(fridgeTarget, newTarget2);
	}

	private static bool IsCarDestroyed(CarBehaviour car)
	{
		// A disabled car is one that RemoveExistingObjects has retired but Destroy has not yet
		// removed.
		return car.enabled == false;
	}

	private static void SwapTargets(TargetBehaviour target1, TargetBehaviour target2)
	{
		// Target1's points are captured before SetPoints overwrites them, so they can be passed to
		// target2 afterwards.
		CarPointState t1centCar = target1.GetCenterPoint ();
		CarPointState t1frontCar = target1.GetFrontPoint ();
		CarPointState t1backCar = target1.GetBackPoint ();
		target1.SetPoints (
			target2.GetFrontPoint (), 
			target2.GetBackPoint (), 
			target2.GetCenterPoint ()
		);
		target2.SetPoints (t1frontCar, t1backCar, t1centCar);
	}

}
