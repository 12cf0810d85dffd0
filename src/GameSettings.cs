/*
 * Holds player stats, dice-set choices and five per-mode lists of up to five best times in a
 * singleton, created and loaded on first access. Score lists are saved through the serializer file
 * named by filename, and scalar stats through PlayerPrefs keys; Save writes both stores and Reload
 * reads them back. AddNewRecord reloads, updates counters and the mode's list, saves, then submits
 * the time to Scoreloop. FindSet keeps at most one loaded cube set and one pip set and swaps them
 * when another id is asked for.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using Scoreloop.CoreSocial.API.Model;
using Scoreloop.CoreSocial.API;

public class GameSettings : NSerializable {
    public enum GameplayMode {
		GM_TENZI = 0, GM_TIMEDTENZI = 1, GM_SPLITZI = 2, GM_ADDZI = 3, GM_TARGETTENZI = 4
	};

    public static GenericMarket market;
    public static string STORE_URL = "http://itunes.apple.com/us/app/tenzi/id529708466?";
    public static string DICE_PREFIX = "dice.";
    public static string MARKET_PRODUCT_KEY = "TenziMarketProductKey";
    public static string TENZI_URL = "http://dicegame.example";
    public static string TENZI_ICON = "http://dicegame.example/assets/logo.png";

    public static string BUY_50_CREDITS = "tenzi.50credits";
	public static string BUY_100_CREDITS = "tenzi.100credits";
    public static string BUY_FULL_VERSION = "tenzi.fullversion";

    /// <summary>
    /// Picks which score list AddNewRecord updates and which per-mode number (10 to 14) SaveRecords
    /// submits.
    /// </summary>
    public GameplayMode gameplayMode = GameplayMode.GM_TENZI;
    /// <summary>
    /// Reload sets this only when a "currentRank" PlayerPrefs key exists; Save never writes that
    /// key.
    /// </summary>
    public int currentRank = -1;
	public int pointTotal = 0;
	public int bestScore = 0;
	/// <summary>
	/// Zero means no time yet; AddNewRecord replaces a zero with the first finish time.
	/// </summary>
	public float fastestTime = 0;
    public int totalPlayed = 0;
    public float avgTime = 0;
    public int totalRolls = 0;
    /// <summary>
    /// Zero means unset, as with fastestTime.
    /// </summary>
    public int fewestRolls = 0;
    /// <summary>
    /// Integer division: 30 total rolls over 4 games gives 7.
    /// </summary>
    public int avgRolls = 0;
    public int difficulty = 5;
    public string platformString = "Android";
    public int platformId = 1;
    public string username = "N/A";
    public long pivotLogin = 0;
	/// <summary>
	/// StartGamble deducts this stake and WonGamble credits double, so a win nets +gamble and a
	/// loss nets -gamble.
	/// </summary>
	public int gamble = -1;
    public string nextLevel = "";

    private static GameSettings _instance;
    /// <summary>
    /// The first access creates the instance and calls Reload, which needs NGameController.instance
    /// to supply a serializer.
    /// </summary>
    public static GameSettings instance {
        get {
            if (_instance == null) {
                NDebug.Log("Creating GameSettings Instance...");
                _instance = new GameSettings();
                _instance.Reload();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Stored in PlayerPrefs; ids starting with "default" count as owned in HasDice.
    /// </summary>
    string currentCubeSet = "default.black";
	string currentPipSet = "default.pips.white";
	StoreDiceSet[] cubeSets;
	StoreDiceSet[] pipSets;
	public bool soundFxEnabled = true;
    public bool soundBgmEnabled = true;

	/// <summary>
	/// Serializer file name shared by Save and Reload for the score lists only.
	/// </summary>
	public string filename = "_GameSettings";
    public string productKey = "Tenzi";
	
	/// <summary>
	/// Once a list holds five entries, AddNewRecord keeps it at five by dropping the slowest.
	/// </summary>
	public List<ScoreLine> tenziScoreLines = new List<ScoreLine>();
	public List<ScoreLine> splitziScoreLines = new List<ScoreLine>();
	public List<ScoreLine> addziScoreLines = new List<ScoreLine>();
	public List<ScoreLine> timedTenziScoreLines = new List<ScoreLine>();
	public List<ScoreLine> targetTenziScoreLines = new List<ScoreLine>();

	/// <summary>
	/// 0 gives "iOS", 1 gives "Android", any other id gives "Unknown".
	/// </summary>
	public string GetPlaformNameById(int a_id) {
        switch (a_id)
        {
            case 0: return "iOS";
            case 1: return "Android";
            default: return "Unknown";
        }
    }

	/// <summary>
	/// Lists are written as arrays in a fixed order that Deserialize reads back the same way;
	/// changing one order without the other loads lists into the wrong modes.
	/// </summary>
	public override void Serialize(NSerialization a_serialization) {
		a_serialization.Serialize(tenziScoreLines.ToArray());
		a_serialization.Serialize(splitziScoreLines.ToArray());
		a_serialization.Serialize(addziScoreLines.ToArray());
		a_serialization.Serialize(timedTenziScoreLines.ToArray());
		a_serialization.Serialize(targetTenziScoreLines.ToArray());
	}

	/// <summary>
	/// The file is written only if the write stream opens, but the PlayerPrefs writes happen either
	/// way.
	/// </summary>
	public void Save() {
		Serializer serializer = NGameController.instance.GetSerializer();
		if (serializer.OpenWriteStream(filename, false)) {
			NSerialization serialization = serializer.DetatchSerializer();
			Serialize(serialization);
			serialization.CloseStream(true);
		}
		
		PlayerPrefs.SetInt("pointTotal", pointTotal);
		PlayerPrefs.SetInt("bestScore", bestScore);
		PlayerPrefs.SetFloat("fastestTime", fastestTime);
		PlayerPrefs.SetString("currentCubeSet", currentCubeSet);
		PlayerPrefs.SetString("currentPipSet", currentPipSet);
		PlayerPrefs.SetString("username", username);
		PlayerPrefs.SetInt("totalPlayed", totalPlayed);
        PlayerPrefs.SetFloat("avgTime", avgTime);
        PlayerPrefs.SetInt("totalRolls", totalRolls);
        PlayerPrefs.SetInt("fewestRolls", fewestRolls);
        PlayerPrefs.SetInt("avgRolls", avgRolls);
	}
	
	/// <summary>
	/// Reload runs first, so fields come from storage before counting and any unsaved in-memory
	/// changes are overwritten. The return value is true only for a new fastest time, not a higher
	/// score.
	/// </summary>
	public bool AddNewRecord(int a_score, float a_time, int a_rolls) {
		Debug.Log ("AddNewRecord");
		Reload();
		totalPlayed+=1;
		totalRolls+=a_rolls;
		avgRolls = totalRolls / totalPlayed;
		// Running mean: an average of 20 over 3 games plus a 12 gives (20*3+12)/4 = 18.
		avgTime = ((avgTime * (totalPlayed-1))+a_time)/totalPlayed;
		if(fewestRolls == 0 || a_rolls < fewestRolls) {
			fewestRolls = a_rolls;
		}
		
		bool isNewRecord = false;
		
		// Local date, formatted by the current culture.
		string time = DateTime.Now.ToShortDateString();
		List<ScoreLine> scoreList = null;
		// A gameplayMode outside the five members leaves scoreList null.
		switch(gameplayMode) {
		case GameplayMode.GM_ADDZI: scoreList = addziScoreLines; break;
		case GameplayMode.GM_TENZI: scoreList = tenziScoreLines; break;
		case GameplayMode.GM_SPLITZI: scoreList = splitziScoreLines; break;
		case GameplayMode.GM_TARGETTENZI: scoreList = targetTenziScoreLines; break;
		case GameplayMode.GM_TIMEDTENZI: scoreList = timedTenziScoreLines; break;
		}
		
		// A higher score updates bestScore but does not set isNewRecord.
		if(a_score > bestScore) {
			bestScore = a_score;
		}
		if(fastestTime == 0 || a_time < fastestTime) {
			fastestTime = a_time;
			isNewRecord = true;
            InfoBox.instance.ShowSuccess("New personal best time!");
        }

		pointTotal+=a_score;
		
		// Both branches add and sort by finishTime ascending; at capacity, index 5 is the slowest
		// of six. Times 10 to 14 plus a new 9 sort to 9..14, and 14 is dropped.
		if(scoreList.Count < 5) {
			scoreList.Add(new ScoreLine(a_score, a_time, time));
			scoreList.Sort(delegate(ScoreLine a, ScoreLine b) { return a.finishTime.CompareTo(b.finishTime); });
		}else{
			scoreList.Add(new ScoreLine(a_score, a_time, time));
			scoreList.Sort(delegate(ScoreLine a, ScoreLine b) { return a.finishTime.CompareTo(b.finishTime); });
			scoreList.RemoveRange(5, 1);
		}
        // Stored slowest first; the next call sorts again, so trimming does not depend on this
        // order.
        scoreList.Reverse();
		// Local saving comes before the online submit, so records persist whether or not
		// submission succeeds.
		Save ();
        SaveRecords(a_score, a_time);
        return isNewRecord;
	}
	
	/// <summary>
	/// Each field changes only if its key exists, so missing keys keep the current values (class
	/// defaults on a fresh instance). The score lists stay as they are if the read stream does not
	/// open.
	/// </summary>
	public void Reload () {
		Serializer serializer = NGameController.instance.GetSerializer();
		if (serializer.OpenReadStream(filename, false)) {
			NSerialization serialization = serializer.DetatchSerializer();
			Deserialize(serialization);
			serialization.CloseStream(false);
		}
		
		if(PlayerPrefs.HasKey("currentRank")) {
			currentRank = PlayerPrefs.GetInt("currentRank");
		}
		
		if(PlayerPrefs.HasKey("pointTotal")) {
			pointTotal = PlayerPrefs.GetInt("pointTotal");
		}
		
		if(PlayerPrefs.HasKey("bestScore")) {
			bestScore = PlayerPrefs.GetInt("bestScore");
		}
		
		if(PlayerPrefs.HasKey("fastestTime")) {
			fastestTime = PlayerPrefs.GetFloat("fastestTime");
		}
		
		if(PlayerPrefs.HasKey("currentCubeSet")) {
			currentCubeSet = PlayerPrefs.GetString("currentCubeSet");
		}
		
		if(PlayerPrefs.HasKey("currentPipSet")) {
			currentPipSet = PlayerPrefs.GetString("currentPipSet");
		}
		
		if(PlayerPrefs.HasKey("username")) {
			username = PlayerPrefs.GetString("username");
		}
		
		if(PlayerPrefs.HasKey("totalPlayed")) {
			totalPlayed = PlayerPrefs.GetInt("totalPlayed");
		}
		
		if(PlayerPrefs.HasKey("avgTime")) {
			avgTime = PlayerPrefs.GetFloat("avgTime");
		}
		
		if(PlayerPrefs.HasKey("totalRolls")) {
			totalRolls = PlayerPrefs.GetInt("totalRolls");
		}
		
		if(PlayerPrefs.HasKey("fewestRolls")) {
			fewestRolls = PlayerPrefs.GetInt("fewestRolls");
		}
		
		if(PlayerPrefs.HasKey("avgRolls")) {
			avgRolls = PlayerPrefs.GetInt("avgRolls");
		}
	}
	
	public void SetDiceCubeSets (string[] a_sets) {
	}

	public void SetDicePipSets (string[] a_sets) {
	}
	
	/// <summary>
	/// A type that is neither Cube nor Pips changes no selection but still saves.
	/// </summary>
	public void SetCurrentSet (string a_id, StoreDiceSet.StoreType a_type) {
		if(a_type == StoreDiceSet.StoreType.Cube) {
			currentCubeSet = a_id;
		}else if(a_type == StoreDiceSet.StoreType.Pips) {
			currentPipSet = a_id;
		}
		Save ();
	}
	
	/// <summary>
	/// With a_store true, no credits are checked or deducted. Otherwise purchaseCredits must not
	/// exceed pointTotal: 100 against 150 leaves 50. Ownership is a PlayerPrefs key named by
	/// diceId, which HasDice checks. It returns false only when credits are short.
	/// </summary>
	public bool BuyDice (StoreDiceButton a_set, bool a_store) {
		if(a_store) {
			PlayerPrefs.SetString(a_set.diceId, a_set.diceId);
			if(a_set.type == StoreDiceSet.StoreType.Cube) {
				currentCubeSet = a_set.diceId;
			}else if(a_set.type == StoreDiceSet.StoreType.Pips) {
				currentPipSet = a_set.diceId;
			}
			Save ();
			return true;
		}else{
			if(a_set.purchaseCredits <= pointTotal) {
				pointTotal -= a_set.purchaseCredits;
				PlayerPrefs.SetString(a_set.diceId, a_set.diceId);
				if(a_set.type == StoreDiceSet.StoreType.Cube) {
					currentCubeSet = a_set.diceId;
				}else if(a_set.type == StoreDiceSet.StoreType.Pips) {
					currentPipSet = a_set.diceId;
				}
				Save ();
				return true;
			}else{
				Debug.Log ("*** NOT ENOUGH CREDITS");
			}
		}
		return false;
	}
	
	/// <summary>
	/// Any type other than Cube is treated as Pips; FindSet may load and instantiate the set.
	/// </summary>
	public StoreDiceSet GetCurrentSet(StoreDiceSet.StoreType a_type) {
		if(a_type == StoreDiceSet.StoreType.Cube) {
			return FindSet (currentCubeSet, StoreDiceSet.StoreType.Cube);
		}else{
			return FindSet (currentPipSet, StoreDiceSet.StoreType.Pips);
		}
	}
	
	/// <summary>
	/// Deducts the stake up front, so a later WonGamble returns it plus the same amount again.
	/// </summary>
	public void StartGamble() {
		pointTotal -= gamble;
		Save ();
    }
	
	public void WonGamble() {
		pointTotal += gamble * 2;
		Save ();
    }
	
	public void LostGamble() {
	}
	
    /// <summary>
    /// Reads gameplayMode through the singleton, not this. Each mode creates a fresh controller and
    /// submits a_time with its own number (10 to 14); a_score is not sent. The callbacks only log.
    /// </summary>
    public void SaveRecords(int a_score, float a_time) {
		switch(instance.gameplayMode) {
		case GameplayMode.GM_TENZI: {
                IScoreController scoreController = ScoreLoopMarshal.getClient().CreateScoreController();
                Score score = scoreController.CreateScore(0, a_time, 10);
                scoreController.ScoreSubmitted += new EventHandler<RequestControllerEventArgs<IScoreController>>(HandleScoreControllerScoreSubmitted);
                scoreController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(HandleScoreControllerRequestFailed);
                scoreController.Submit(score);
            }
        break;
		case GameplayMode.GM_SPLITZI: {
                IScoreController scoreController = ScoreLoopMarshal.getClient().CreateScoreController();
                Score score = scoreController.CreateScore(0, a_time, 11);
                scoreController.ScoreSubmitted += new EventHandler<RequestControllerEventArgs<IScoreController>>(HandleScoreControllerScoreSubmitted);
                scoreController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(HandleScoreControllerRequestFailed);
                scoreController.Submit(score);
            }
        break;
		case GameplayMode.GM_TARGETTENZI: {
                IScoreController scoreController = ScoreLoopMarshal.getClient().CreateScoreController();
                Score score = scoreController.CreateScore(0, a_time, 12);
                scoreController.ScoreSubmitted += new EventHandler<RequestControllerEventArgs<IScoreController>>(HandleScoreControllerScoreSubmitted);
                scoreController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(HandleScoreControllerRequestFailed);
                scoreController.Submit(score);
            }
        break;
		case GameplayMode.GM_ADDZI: {
                IScoreController scoreController = ScoreLoopMarshal.getClient().CreateScoreController();
                Score score = scoreController.CreateScore(0, a_time, 13);
                scoreController.ScoreSubmitted += new EventHandler<RequestControllerEventArgs<IScoreController>>(HandleScoreControllerScoreSubmitted);
                scoreController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(HandleScoreControllerRequestFailed);
                scoreController.Submit(score);
            }
        break;
		case GameplayMode.GM_TIMEDTENZI: {
                IScoreController scoreController = ScoreLoopMarshal.getClient().CreateScoreController();
                Score score = scoreController.CreateScore(0, a_time, 14);
                scoreController.ScoreSubmitted += new EventHandler<RequestControllerEventArgs<IScoreController>>(HandleScoreControllerScoreSubmitted);
                scoreController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(HandleScoreControllerRequestFailed);
                scoreController.Submit(score);
            } 
        break;
		}
	}

    /// <summary>
    /// Only logs; the submission is not retried, and local records are already saved.
    /// </summary>
    private void HandleScoreControllerRequestFailed(object sender, RequestControllerEventArgs<IRequestController> e) {
        Debug.Log("ERROR: FAILED TO SUBMIT SCORE -> "+e.Error.Message);
	}
	
	private void HandleScoreControllerScoreSubmitted(object sender, RequestControllerEventArgs<IScoreController> e) {
        Debug.Log("SCORE SUCCESSFULLY SUBMITTED FOR "+e.Controller.Score.User.Login);
	}
	
	/// <summary>
	/// Owned if the id is a built-in "default" one or BuyDice wrote a PlayerPrefs key for it.
	/// </summary>
	public bool HasDice (string a_id) {
		if(a_id.StartsWith("default")) {
			return true;
		}
		return PlayerPrefs.HasKey(a_id);
	}
	
	/// <summary>
	/// Caches one template and one instance per type. The same id returns the cached instance;
	/// another id destroys the old instance, loads the asset from "/Cubes/" or "/Pips/" plus the
	/// id, instantiates it under the current scene and returns it inactive. Other types return
	/// null.
	/// </summary>
	public StoreDiceSet FindSet (string a_id, StoreDiceSet.StoreType a_type) {
		if(a_type == StoreDiceSet.StoreType.Cube) {
			if(cubeSetTemplate != null && cubeSetTemplate.gameObject.name == a_id) {
				return loadedCubeSet;
			}
			if(loadedCubeSet != null) {
				// The old instance is destroyed first so its assets are unused when
				// UnloadUnusedAssets runs.
				UnityEngine.Object.Destroy(loadedCubeSet.gameObject);
				Resources.UnloadUnusedAssets();
			}
			cubeSetTemplate = NLocaleController.instance.LoadAsset("/Cubes/"+a_id, false) as GameObject;
			// Renaming the template to the id is what the cache check above compares against on
			// later calls.
			cubeSetTemplate.gameObject.name = a_id;
			GameObject obj = UnityEngine.Object.Instantiate(cubeSetTemplate) as GameObject;
			obj.transform.parent = NGameController.instance.GetSceneController().GetCurrentScene().gameObject.transform;
			loadedCubeSet = obj.GetComponent<StoreDiceSet>();
            // The set starts inactive; callers must enable it to show it.
            obj.SetActiveRecursively(false);
            return loadedCubeSet;
        }else if(a_type == StoreDiceSet.StoreType.Pips) {
			if(pipSetTemplate != null && pipSetTemplate.gameObject.name == a_id) {
				return loadedPipSet; 
			}
			if(loadedPipSet != null) {
				UnityEngine.Object.Destroy(loadedPipSet.gameObject);
				Resources.UnloadUnusedAssets();
			}
			pipSetTemplate = NLocaleController.instance.LoadAsset("/Pips/"+a_id, false) as GameObject;
			pipSetTemplate.gameObject.name = a_id;
			GameObject obj = UnityEngine.Object.Instantiate(pipSetTemplate) as GameObject; 
			obj.transform.parent = NGameController.instance.GetSceneController().GetCurrentScene().gameObject.transform;
			loadedPipSet = obj.GetComponent<StoreDiceSet>();
            obj.SetActiveRecursively(false);
            return loadedPipSet;
        }
		return null;
	}
	
	/// <summary>
	/// Cache state for FindSet; the template name holds the loaded id.
	/// </summary>
	public GameObject cubeSetTemplate;
    public StoreDiceSet loadedCubeSet;
    public GameObject pipSetTemplate;
    public StoreDiceSet loadedPipSet;

	/// <summary>
	/// Clearing first stops repeated Reload calls from appending duplicates; elements that are not
	/// ScoreLine become null entries.
	/// </summary>
	public void DeserializeScoreLines(NSerialization a_serialization, List<ScoreLine> a_recipient) {
		a_recipient.Clear();
		object[] objs = a_serialization.Deserialize() as object[];
        foreach (object obj in objs)
        {
			a_recipient.Add(obj as ScoreLine);
		}
	}

	/// <summary>
	/// Must read in the same order that Serialize writes.
	/// </summary>
	public override void Deserialize(NSerialization a_serialization) {
		DeserializeScoreLines(a_serialization, tenziScoreLines);
		DeserializeScoreLines(a_serialization, splitziScoreLines);
		DeserializeScoreLines(a_serialization, addziScoreLines);
		DeserializeScoreLines(a_serialization, timedTenziScoreLines);
		DeserializeScoreLines(a_serialization, targetTenziScoreLines);
	}
}
