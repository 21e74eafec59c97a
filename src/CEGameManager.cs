using UnityEngine;

/// <summary>
/// Contains all generals infos about the game : how much money the player have, the opponents... 
/// </summary>
public class CEGameManager : Singleton<CEGameManager>
{
  #region serialized data

  [SerializeField]
  private int m_GUILayerIndex;

  /// <summary>
  /// If false, then we can purchase any car, in the shop.
  /// </summary>
  public bool m_mustBuyVehiclesInOrder = false;

  /// <summary>
  /// Indexed from 1 by GetLevelInfo and GetLevelInfoPlus, but from 0 by OnLevelWasLoaded. The last
  /// entry also serves as the template for in-game plus levels.
  /// </summary>
  [SerializeField]
  private LevelInfo[] m_levelsInfo;
  [SerializeField]
  private VehicleInfo[] m_playableVehiclesInfo;
  [SerializeField]
  private VehicleInfo[] m_opponentsVehiclesInfo;
  [SerializeField]
  private CountDownSettings m_countdownSettings;

  [SerializeField]
  private LevelCompletionType m_levelCompletionType = LevelCompletionType.POSITON;
  [SerializeField]
  private BuyableVehicle[] m_buyableVehicles;

  #region items specific data

  /// <summary>
  /// Fill in the items infos. Be sure to have the same count a m_itemsPrices in LevelInfo.
  /// </summary>
  public PurchasableItemInfo[] m_itemsInfo;

  /// <summary>
  /// If set to false, then Input Choice Popup won't be display for the player at the first entrance in the shop.
  /// </summary>
  public bool m_displayInputChoicePrefab = false;

  /// <summary>
  /// The collectible prefab names. For now, we've got only one type of collectible.
  /// </summary>
  public string[] m_collectiblePrefabNames;

  /// <summary> 
  /// The vehicle materials path.
  /// </summary>
  public string m_vehicleMaterialsPath;

  #endregion

  #endregion

  public enum AwardGainType
  {
    ADDING,
    CHOSE
  }

  /// <summary>
  /// How the player have to complete the
  /// track
  /// </summary>
  public enum LevelCompletionType
  {
    /// <summary>
    /// The only completion type. Every completion getter returns -1 for any other value.
    /// </summary>
    POSITON
  }

  /// <summary>
  /// Completions are 4 minus the best position, so first place gives 3. A value of -1 means
  /// unplayed. bestTime is int.MaxValue when no time is stored.
  /// </summary>
  public struct TrackResultInfo
  {
    public int    levelID;
    public int    bestTime;
    public bool   isLevelLocked;
    public bool   isLevelCompleted;
    public int    levelCompletionEasy;
    public int    levelCompletionMedium;
    public int    levelCompletionHard;
  }

  #region paths

  /// <summary>
  /// How the player have to earn stars
  /// </summary>
  public AwardGainType m_awardGainType = AwardGainType.CHOSE;

  /// <summary>
  /// The path to result popup prefab
  /// </summary>
  public string m_pathToResultPopupPrefab = "CarEngine/Prefabs/GUI/ResultPopup";

  /// <summary>
  /// The path to end game screen prefab
  /// </summary>
  public string m_pathToResultEndGameScreenPrefab = "CarEngine/Prefabs/GUI/EndGameScreen";


  /// <summary>
  /// The path to input choice popup prefab
  /// </summary>
  public string   m_pathToInputChoicePrefab = "CarEngine/Prefabs/GUI/InputChoicePopup";

  /// <summary>
  /// The path to world prefab
  /// </summary>
  public string   m_pathToWorldPrefab = "Worlds";

  /// <summary>
  /// The path to tracks prefab
  /// </summary>
  public string   m_pathToTracksPrefab = "Generated Tracks";

  /// <summary>
  /// The path to track parts prefab
  /// </summary>
  public string   m_pathToTrackPartsPrefab = "Track Parts";

  /// <summary>
  /// The path to track starting line
  /// </summary>
  public string   m_pathToTrackStartingLine = "Starting line/StartingLine";

  /// <summary>
  /// The path to vehicles preview prefab
  /// </summary>
  public string   m_pathToVehiclesPreviewPrefab = "Cars Preview";

  #endregion

  #region private fields

  /// <summary>
  /// Keep last track loaded (to avoid recomputing in CETrackManager)
  /// </summary>
  private TGTrackContainer m_lastLoadedTrack = null;
  /// <summary>
  /// Zero-based index into m_levelsInfo, stored by SetTrackToLoad before the race scene loads.
  /// </summary>
  private int              m_lastTrackIdxLoaded;

  #endregion

  #region public game constants

  public const float C_BASE_MONEY_COUNT = 0.0f;
  /// <summary>
  /// Turbo count given when a missing item key is first read.
  /// </summary>
  public const int   C_MAX_TURBO_COUNT = 10;

  /// <summary>
  /// When set, GetTrackResults copies an older per-track best position into the per-difficulty keys
  /// if the easy key is still unset.
  /// </summary>
  [SerializeField]
  private bool m_useLegacySaves;
  
  /// <summary> 
  /// Check / calculate if needed the water meshes.
  /// </summary>
  public bool m_mustCheckWaterMeshes = false;

  #endregion

  #region serialized classes

  /// <summary>
  /// Used to bind an opponent vehicle and it's characteristics.
  /// </summary>
  [System.Serializable]
  public class OpponentInfo
  {
    /// <summary>
    /// The opponent car info.
    /// </summary>
    public int opponentCarInfoIndex;
    /// <summary>
    /// Use racing line speed values by default.
    /// If set to true, the vehicle will use it's maxSpeedKmH information.
    /// </summary>
    public bool useMaxSpeed = true; // Default
  }

  [System.Serializable]
  public class LevelInfo
  {
    #region serialized data

    public int sceneIdx = 2; // Default scene index
    public string worldPrefabName;
    public string environmentTexturesToLoad;
    public string trackPrefabName;

    public int lapsToWin = 3; // Default 3 laps to win
    public OpponentInfo[] opponents;
    public float[] playerCharacs; // Speed - Acceleration
    public float[] AICharacs = new float[2] { 200.0f, 1.0f}; // Speed - Acceleration
    /// <summary>
    /// Worst finishing position that still wins; 1 requires first place.
    /// </summary>
    public int minPosToWin = 1;

    /// <summary>
    /// Paid by GetAwardForLevel for completion 1, 2 and 3 in that order.
    /// </summary>
    public float awardLevel1 = 500.0f; // Default
    public float awardLevel2 = 2000.0f;
    public float awardLevel3 = 5000.0f;

    public float collectibleValue = 1.0f;
    public float[] itemsPrices;

    #endregion

    /// <summary>
    /// Arrays are cloned so edits to the copy leave the serialized source intact. OpponentInfo
    /// objects are still shared, because cloning an array of references copies only the references.
    /// Throws if any source array is null.
    /// </summary>
    public LevelInfo(LevelInfo source)
    {
      sceneIdx                  = source.sceneIdx;
      worldPrefabName           = source.worldPrefabName;
      environmentTexturesToLoad = source.environmentTexturesToLoad;
      trackPrefabName           = source.trackPrefabName;
      lapsToWin                 = source.lapsToWin;

      opponents                 = (OpponentInfo[])source.opponents.Clone();
      playerCharacs             = (float[])source.playerCharacs.Clone();
      AICharacs                 = (float[])source.AICharacs.Clone();
  
      minPosToWin               = source.minPosToWin;
      
      awardLevel1               = source.awardLevel1;
      awardLevel2               = source.awardLevel2;
      awardLevel3               = source.awardLevel3;
      
      collectibleValue          = source.collectibleValue;
      itemsPrices               = (float[])source.itemsPrices.Clone();
    }

    ~LevelInfo()
    {
      if (opponents != null)
      {
        System.Array.Clear(opponents, 0, opponents.Length);
        opponents = null;
      }

      playerCharacs = null;
      AICharacs     = null;

      itemsPrices   = null;
    }
  }

  [System.Serializable]
  public class VehicleInfo
  {
    /// <summary>
    /// Set the in-game prefab name.
    /// </summary>
    public string prefabName;
    /// <summary>
    /// Set the materials names to load from Resources/Materials folder.
    /// </summary>
    public string[] materialsName;
  }

  [System.Serializable]
  public class CountDownSettings
  {
    #region serialized data

    /// <summary>
    /// Countdown time in seconds.
    /// </summary>
        public float timeBeforeGo = 5.0f;


    #endregion
  }

  [System.Serializable]
  public class BuyableVehicle
  {
    #region serialized data

    public string previewPrefabName;
    public string vehicleName;
    public string[] materialsName;
    public float moneyToBuy;

    /// <summary>
    /// Speed - Acceleration
    /// </summary>
    public float[] characteristics = new float[2] { 200.0f, 1.0f };

        #endregion

    public BuyableVehicle() { }

    /// <summary>
    /// Copies both arrays so the new vehicle can be edited alone. Throws if either source array is
    /// null.
    /// </summary>
    public BuyableVehicle(BuyableVehicle otherVehicle)
    {
        this.previewPrefabName = otherVehicle.previewPrefabName;
        this.vehicleName = otherVehicle.vehicleName;
        this.materialsName = new string[otherVehicle.materialsName.Length];
        System.Array.Copy(otherVehicle.materialsName, this.materialsName, otherVehicle.materialsName.Length);
        this.moneyToBuy = otherVehicle.moneyToBuy;
        this.characteristics = new float[otherVehicle.characteristics.Length];
        System.Array.Copy(otherVehicle.characteristics, this.characteristics, otherVehicle.characteristics.Length);
    }

    ~BuyableVehicle()
    {
      characteristics = null;
    }
  }

  [System.Serializable]
  public class PurchasableItemInfo
  {
    public string name;
    public int maxItems;
  }

  #endregion

  #region unity callbacks

  /// <summary>
  /// Keep this manager alive for the wahole game
  /// </summary>
  public override void InitializeComponent()
  {
    if (Instance != null && Instance != this)
    {
      DestroyImmediate(gameObject);
    }
    else
    {
      DontDestroyOnLoad(gameObject);
    }
  }

  private void OnDestroy()
  {
    m_lastLoadedTrack = null;

    if (m_levelsInfo != null)
    {
      System.Array.Clear(m_levelsInfo, 0, m_levelsInfo.Length);
      m_levelsInfo = null;
    }

    if (m_playableVehiclesInfo != null)
    {
      System.Array.Clear(m_playableVehiclesInfo, 0, m_playableVehiclesInfo.Length);
      m_playableVehiclesInfo = null;
    }

    if (m_opponentsVehiclesInfo != null)
    {
      System.Array.Clear(m_opponentsVehiclesInfo, 0, m_opponentsVehiclesInfo.Length);
      m_opponentsVehiclesInfo = null;
    }

    m_countdownSettings = null;

    if (m_buyableVehicles != null)
    {
      System.Array.Clear(m_buyableVehicles, 0, m_buyableVehicles.Length);
      m_buyableVehicles = null;
    }

    if (m_collectiblePrefabNames != null)
    {
      m_collectiblePrefabNames = null;
    }

    m_lastLoadedTrack   = null;
  }
    
  #endregion
  
  #region getters
    /// <summary>
    /// Get the amount of levels
    /// </summary>
    public int GetLevelsNumber()
    {
        return m_levelsInfo.Length;
    }


    /// <summary>
    /// Reading creates default keys and saves them, so this has side effects on a fresh save.
    /// </summary>
    public static TrackResultInfo GetTrackResults(int levelNumber)
    {
        var trackRes = new TrackResultInfo();
        trackRes.levelID = levelNumber;
        trackRes.isLevelLocked = CEGameManager.IsLevelLocked(levelNumber);
        trackRes.bestTime = CEGameManager.GetLevelBestTime(levelNumber);
        trackRes.levelCompletionEasy = GetLevelCompletionForDifficulty(levelNumber, 0);
        // Legacy migration runs only while easy has no value, so it happens once per track.
        if (Instance.m_useLegacySaves && trackRes.levelCompletionEasy < 0)
        {
            TryUpdateLevelCompletion(levelNumber);
            trackRes.levelCompletionEasy = GetLevelCompletionForDifficulty(levelNumber, 0);
        }
        trackRes.levelCompletionMedium = GetLevelCompletionForDifficulty(levelNumber, 1);
        trackRes.levelCompletionHard = GetLevelCompletionForDifficulty(levelNumber, 2);
        // A result at a harder difficulty is also written to easier ones when better, so easy
        // above 0 means the track was finished at some difficulty.
        trackRes.isLevelCompleted = trackRes.levelCompletionEasy > 0;
        return trackRes;
    }

    /// <summary>
    /// Example: best position 1 gives 3, 3 gives 1, 4 gives 0, and unplayed (-1) gives -1.
    /// </summary>
    public static int  GetLevelCompletion(int levelNumber)
    {
        int bestPos;

        switch (Instance.m_levelCompletionType)
        {
            case LevelCompletionType.POSITON:
                bestPos = CEGameManager.GetLevelBestPosition(levelNumber);
        
                if (bestPos < 0)
                {
                    return -1;
                }

                return 4 - bestPos;
        }

        return -1;
    }


    /// <summary>
    /// Writes the per-track best position as medium, which also fills easy. An unplayed track
    /// stores -1 in both.
    /// </summary>
    public static void TryUpdateLevelCompletion(int levelNumber)
    {
        switch (Instance.m_levelCompletionType)
        {
            case LevelCompletionType.POSITON:
                if (GetLevelCompletionForDifficulty(levelNumber, 0) < 0)
                {
                    SetLevelBestPositionPerDifficulty(levelNumber, GetLevelBestPosition(levelNumber), 1);
                }
                break;
        }
    }

    /// <summary>
    /// difficulty 0 is easy, 1 medium, 2 hard, matching GetTrackResults.
    /// </summary>
    public static int GetLevelCompletionForDifficulty(int levelNumber, int difficulty)
    {
        int bestPos;

        switch (Instance.m_levelCompletionType)
        {
            case LevelCompletionType.POSITON:
                bestPos = CEGameManager.GetLevelBestPositionPerDifficulty(levelNumber, difficulty);

                if (bestPos < 0)
                {
                    return -1;
                }

                return 4 - bestPos;
        }

        return -1;
    }

    /// <summary>
    /// Get a track locked or not
    /// </summary>
    public static bool IsLevelLocked(int levelNumber)
    {
      // The first query stores a default: level 1 unlocked, every other level locked. Later calls
      // read that stored value.
      if (PlayerPrefs.HasKey("Locked-" + levelNumber))
      {
        return PlayerPrefs.GetInt("Locked-" + levelNumber) == 1 ? true : false;
      }

      if (levelNumber == 1)
      {
        PlayerPrefs.SetInt("Locked-" + levelNumber, 0);
        PlayerPrefs.Save();
        return false;
      }

      PlayerPrefs.SetInt("Locked-" + levelNumber, 1);
      PlayerPrefs.Save();
      return true;
    }

    /// <summary>
    /// Set a track as locked or unlocked.
    /// </summary>
    public static void SetLevelLocked(int levelNumber, bool locked)
    {
      PlayerPrefs.SetInt("Locked-" + levelNumber, locked ? 1 : 0);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Get the time used to make the level
    /// </summary>
    public static int GetLevelBestTime(int levelNumber)
    {
        // Times are in milliseconds. int.MaxValue stands for no time, so any real time compares
        // lower.
        if (PlayerPrefs.HasKey("BestTime-" + levelNumber))
        {
            return PlayerPrefs.GetInt("BestTime-" + levelNumber);
        }

        PlayerPrefs.SetInt("BestTime-" + levelNumber, int.MaxValue);
        PlayerPrefs.Save();
        return int.MaxValue;
    }

    /// <summary>
    /// Set a level's best time
    /// </summary>
    public static void SetLevelBestTime(int levelNumber, int timeInMilliSecond)
    {
      PlayerPrefs.SetInt("BestTime-" + levelNumber, timeInMilliSecond);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Get the final player position for the desired level,
    /// 1 for first, 2 for second , 3 for third, 4 for last.
    /// If -1, the track has not been played yet.
    /// </summary>
    public static int GetLevelBestPosition(int levelNumber)
    {
      if (PlayerPrefs.HasKey("BestPosition-" + levelNumber))
      {
        return PlayerPrefs.GetInt("BestPosition-" + levelNumber);
      }

      // -1 is stored, so later reads find the key and still report unplayed.
      PlayerPrefs.SetInt("BestPosition-" + levelNumber, -1);
      PlayerPrefs.Save();
      return -1;
    }

    /// <summary>
    /// Set a level's final position : 1 for first , 2 for second , 3 for third, 4 for last
    /// </summary>
    public static void SetLevelBestPosition(int levelNumber, int bestPosition)
    {
      PlayerPrefs.SetInt("BestPosition-" + levelNumber, bestPosition);
      PlayerPrefs.Save();
    }


    /// <summary>
    /// Get the level completion for the given difficulty
    /// </summary>
    public static int GetLevelBestPositionPerDifficulty(int levelNumber, int difficulty)
    {
        // Key format is "BestPosition-{difficulty}-{level}". Example: hard on level 5 is
        // "BestPosition-2-5". It is separate from the per-track key "BestPosition-{level}".
        if (PlayerPrefs.HasKey("BestPosition-" + difficulty + "-" + levelNumber))
        {
            return PlayerPrefs.GetInt("BestPosition-" + difficulty + "-" + levelNumber);
        }
        PlayerPrefs.SetInt("BestPosition-" + difficulty + "-" + levelNumber, -1);
        PlayerPrefs.Save();
        return -1;
    }

    /// <summary>
    /// Lower easier difficulties only when the new position is better or they are unset. The given
    /// difficulty's own key is always overwritten, even with a worse position. Example: hard 2nd
    /// with easy 1st and medium unset leaves easy at 1 and sets medium and hard to 2.
    /// </summary>
    public static void SetLevelBestPositionPerDifficulty(int levelNumber, int bestPosition, int difficulty)
    {
        if (difficulty > 0)
        {
            int val = GetLevelBestPositionPerDifficulty(levelNumber, 0);
            if (val < 0 || bestPosition < val)
            {
                PlayerPrefs.SetInt("BestPosition-" + 0 + "-" + levelNumber, bestPosition);
            }
            if (difficulty > 1)
            {
                val = GetLevelBestPositionPerDifficulty(levelNumber, 1);
                if (val < 0 || bestPosition < val)
                {
                    PlayerPrefs.SetInt("BestPosition-" + 1 + "-" + levelNumber, bestPosition);
                }
            }
        }

        PlayerPrefs.SetInt("BestPosition-" + difficulty + "-" + levelNumber, bestPosition);
        // One Save persists the easier-difficulty writes made above as well.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Add an amount to the player.
    /// </summary>
    /// <param name="moneyAdded">Can be negative to set value lower.</param>
    public static void AddMoney(float moneyAdded)
    {
      // No lower bound; a negative amount can take money below zero.
      SetMoney(GetMoney() + moneyAdded);
    }

    /// <summary>
    /// Set the player money.
    /// </summary>
    public static void SetMoney(float money)
    {
      PlayerPrefs.SetFloat("Money", money);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Get the player money.
    /// </summary>
    public static float GetMoney()
    {
      return PlayerPrefs.GetFloat("Money", C_BASE_MONEY_COUNT);
    }

    /// <summary>
    /// Get remaining (unused) turbo count.
    /// </summary>
    public static int GetTurboCnt()
    {
        return GetItemCnt(0);
    }

    /// <summary>
    /// Set remaining (unused) turbo count.
    /// </summary>
    public static void SetTurboCnt(int itemCnt)
    {
        SetItemCnt(0, itemCnt);
    }

    /// <summary>
    /// Get remaining (unused) item count.
    /// </summary>
    public static int GetItemCnt(int itemId)
    {
      // A missing item key is seeded with C_MAX_TURBO_COUNT, which is returned.
      if (!PlayerPrefs.HasKey("item-" + itemId))
      {
        // Give player extra turbo now
        SetItemCnt(itemId, C_MAX_TURBO_COUNT);

        return C_MAX_TURBO_COUNT;
      }

      return PlayerPrefs.GetInt("item-" + itemId);
    }

    /// <summary>
    /// Set remaining (unused) item count.
    /// </summary>
    public static void SetItemCnt(int itemId, int itemCnt)
    {
      PlayerPrefs.SetInt("item-" + itemId, itemCnt);
      PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Find out what is the final level to play
    /// </summary>
    public static int GetLastUnlockedLevel()
    {
      if (PlayerPrefs.HasKey("LastUnlocked"))
      {
        // Clamped to the level count minus one while the stored value is left unchanged. Example:
        // 8 levels and 10 stored returns 7.
        return Mathf.Min(Instance.GetLevelsNumber() - 1, PlayerPrefs.GetInt("LastUnlocked"));
      }

      SetLastUnlockedLevel(1);
      return 1;
    }

    /// <summary>
    /// Unlock a new level
    /// </summary>
    public static void SetLastUnlockedLevel(int lastLevelUnlocked)
    {
      PlayerPrefs.SetInt("LastUnlocked", lastLevelUnlocked);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Try to set the final level to play
    /// </summary>
    public static void TryUpdateLastUnlockedLevel(int lastLevelUnlocked)
    {
      // Compares against the clamped value from GetLastUnlockedLevel.
      if (CEGameManager.GetLastUnlockedLevel() < lastLevelUnlocked)
      {
        CEGameManager.SetLastUnlockedLevel(lastLevelUnlocked);
      }
    }

    public int GetGUILayerIndex()
    {
      return m_GUILayerIndex;
    }

    public VehicleInfo GetPlayerCarInfo(int index = 0)
    {
      return m_playableVehiclesInfo[index];
    }

    public VehicleInfo GetAICarInfo(int aiIndex)
    {
      return m_opponentsVehiclesInfo[aiIndex];
    }

    public int GetAICarCount()
    {
      return m_opponentsVehiclesInfo.Length;
    }

    public CountDownSettings GetCountdownSettings()
    {
      return m_countdownSettings;
    }

    public LevelInfo GetLevelInfo(int idx)
    {
      return m_levelsInfo[idx - 1]; // Level Info are indexed starting from 1
    }

    public LevelInfo GetCurrentLevelInfo()
    {
      // CESceneManager track index is one-based here.
      return m_levelsInfo[Singleton<CESceneManager>.Instance.GetTrackIdx() - 1];
    }

    /// <summary>
    /// When we wanna load a track, call this method.
    /// Then after level is loaded, OnLevelWasLoad will call this track ID to load it.
    /// </summary>
    /// <param name="trackIdx"></param>
    public void SetTrackToLoad(int trackIdx)
    {
      // Zero-based. In plus mode OnLevelWasLoaded adds 1 to match GetLevelInfoPlus.
      m_lastTrackIdxLoaded = trackIdx;
    }

    #endregion

    #region callbacks

    /// <summary>
    /// Load track.
    /// 
    /// Callback is called after the Awake of the loaded scene.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
      // Scene indices 0 and 1 carry no track, so nothing is loaded there.
      if (level <= 1)
      {
        return;
      }

      LevelInfo levelInfoCached = null;

      // Plus mode is read at load time from the selected vehicle.
      if (IsInGamePlusMode())
      {
        levelInfoCached = GetLevelInfoPlus(m_lastTrackIdxLoaded + 1);
      }
      else
      {
        levelInfoCached = m_levelsInfo[m_lastTrackIdxLoaded];
      }

      // Reused first for the world prefab, then for the track instance.
      GameObject levelPrefab; // Temp

      // World
      levelPrefab = Resources.Load(m_pathToWorldPrefab + "/" + levelInfoCached.worldPrefabName) as GameObject;

      if (levelPrefab == null)
      {
        Debug.LogError("no world loaded");
      }
      else
      {
        Instantiate(levelPrefab);
      }

      // Track
      levelPrefab = Resources.Load(m_pathToTracksPrefab + "/" + levelInfoCached.trackPrefabName) as GameObject;

      // If the track prefab is missing, m_lastLoadedTrack keeps whatever it held before.
      if (levelPrefab == null)
      {
        Debug.LogError("no track loaded");
      }
      else
      {
        levelPrefab             = Instantiate(levelPrefab) as GameObject;
        m_lastLoadedTrack   = levelPrefab.GetComponent<TGTrackContainer>();
      }

      // Load checkpoints
      if (m_lastLoadedTrack != null)
      {
        // Checkpoints load before vehicles are bound, so LoadVehicles sees a ready track.
        m_lastLoadedTrack.LoadTrack();
      }
      // Bind vehicles to available track  
      if (Singleton<CETrackManager>.Instance != null)
      {
        // Without a CETrackManager in the scene, no vehicles are bound.
        Singleton<CETrackManager>.Instance.LoadVehicles(m_lastLoadedTrack);
      }
    }

    public TGTrackContainer GetLastLoadedTrack()
    {
      return m_lastLoadedTrack;
    }

    #endregion

    #region others

    /// <summary>
    /// Returns true if the player is playing the game
    /// for the first time.
    /// </summary>
    public static bool IsPlayingFirstTime()
    {
      // Only the very first call returns true, since it writes the flag it checks.
      if (PlayerPrefs.HasKey("hasPlayed"))
      {
        return false; // the game has already been launched
      }
      else
      {
        PlayerPrefs.SetInt("hasPlayed", 1);
        PlayerPrefs.Save();
        return true; // It's the first launch
      }
    }

    /// <summary>
    /// Award comes from the current level in CESceneManager. Completion 0 or -1 pays 0; anything
    /// above 3 pays awardLevel3. Example: first place gives completion 3, which pays 5000 by
    /// default.
    /// </summary>
    public float GetAwardForLevel(int levelID, int levelCompletion)
    {
        if (levelCompletion < 1)
        {
            return 0.0f;
        }

        LevelInfo lvlInfo = GetCurrentLevelInfo();

        if (levelCompletion == 1)
        {
            return lvlInfo.awardLevel1;
        }

        if (levelCompletion == 2)
        {
            return lvlInfo.awardLevel2;
        }

        // level completion == 3
        return lvlInfo.awardLevel3;
    }

    #endregion

    #region vehicles accessors

    public int GetBuyableVehicleCnt()
    {
      return m_buyableVehicles.Length;
    }

    public bool IsVehicleAppearingInGarage(int vehicleIdx)
    {
      // Default vehicle : always presented
      if (vehicleIdx < m_buyableVehicles.Length)
      {
        // A negative price marks a vehicle that is not for sale; it shows only when already owned.
        if (m_buyableVehicles[vehicleIdx].moneyToBuy < 0 && !CEOptionsManager.IsVehicleAvailable(vehicleIdx)) // No price and don't own it
        {
          return false;
        }
        else
        {
          return true;
        }
      }

      return false;
    }

    public BuyableVehicle GetBuyableVehicle(int idx)
    {
      // Indices past the end return null; negative indices still throw.
      if (idx > (m_buyableVehicles.Length - 1))
      {
        return null;
      }

      return m_buyableVehicles[idx];
    }

    #endregion

    #region items

    public int GetItemsCnt()
    {
      return m_itemsInfo.Length;
    }

    #endregion

    #region in-game plus

    /// <summary>
    /// Return true if the player has finished the game.
    /// </summary>
    public static bool IsGameFinished()
    {
      // A missing key reads as not finished.
      return PlayerPrefs.GetInt("Finished", 0) == 1 ? true : false; // Doesn't favor the player
    }

    /// <summary>
    /// Set the game finished.
    /// </summary>
    public static void SetGameFinished()
    {
      PlayerPrefs.SetInt("Finished", 1);
      PlayerPrefs.Save();
    }

    public static bool IsInGamePlusMode()
    {
      // Plus mode means the last buyable vehicle is selected.
      return CEOptionsManager.GetSelectedVehicle() == (Instance.m_buyableVehicles.Length - 1);
    }

    /// <summary>
    /// Laps, opponents, awards and prices come from the last level entry; scene, world, track and
    /// textures come from level idx. AICharacs is the last buyable vehicle's own array, not a copy,
    /// so changing it changes that vehicle.
    /// </summary>
    public LevelInfo GetLevelInfoPlus(int idx)
    {
      LevelInfo levelInfo = m_levelsInfo[idx - 1]; // Level Info are indexed starting from 1

      return new LevelInfo(m_levelsInfo[m_levelsInfo.Length - 1])
      {
        environmentTexturesToLoad = levelInfo.environmentTexturesToLoad,
        sceneIdx                  = levelInfo.sceneIdx,
        trackPrefabName           = levelInfo.trackPrefabName,
        worldPrefabName           = levelInfo.worldPrefabName,
        AICharacs                 = m_buyableVehicles[m_buyableVehicles.Length - 1].characteristics
      };
    }

    public LevelInfo GetCurrentLevelInfoPlus()
    {
      return GetLevelInfoPlus(Singleton<CESceneManager>.Instance.GetTrackIdx());
    }

    public static int GetLevelCompletionPlus(int levelNumber)
    {
        int bestPos;

        switch (Instance.m_levelCompletionType)
        {
            case LevelCompletionType.POSITON:
                bestPos = CEGameManager.GetLevelBestPositionPlus(levelNumber);

                if (bestPos < 0)
                {
                    return -1;
                }

                // Same mapping as GetLevelCompletion: position 1 gives 3, unplayed gives -1.
                return 4 - bestPos;
        }

        return -1;
    }

    /// <summary>
    /// Get a track locked (in-game plus mode) or not.
    /// </summary>
    public static bool IsLevelLockedPlus(int levelNumber)
    {
      // Plus mode uses its own keys ("Locked+-N" and similar), so normal and plus progress never
      // overlap.
      if (PlayerPrefs.HasKey("Locked+-" + levelNumber))
      {
        return PlayerPrefs.GetInt("Locked+-" + levelNumber) == 1 ? true : false;
      }

      if (levelNumber == 1)
      {
        PlayerPrefs.SetInt("Locked+-" + levelNumber, 0);
        PlayerPrefs.Save();
        return false;
      }

      PlayerPrefs.SetInt("Locked+-" + levelNumber, 1);
      PlayerPrefs.Save();
      return true;
    }

    /// <summary>
    /// Set a track as locked or unlocked in in-game plus mode.
    /// </summary>
    public static void SetLevelLockedPlus(int levelNumber, bool locked)
    {
      PlayerPrefs.SetInt("Locked+-" + levelNumber, locked ? 1 : 0);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Get the time used to make the level in in-game plus mode
    /// </summary>
    public static int GetLevelBestTimePlus(int levelNumber)
    {
      if (PlayerPrefs.HasKey("BestTime+-" + levelNumber))
      {
        return PlayerPrefs.GetInt("BestTime+-" + levelNumber);
      }

      PlayerPrefs.SetInt("BestTime+-" + levelNumber, int.MaxValue);
      PlayerPrefs.Save();
      return int.MaxValue;
    }

    /// <summary>
    /// Set a level's best time in in-game plus mode.
    /// </summary>
    public static void SetLevelBestTimePlus(int levelNumber, int timeInMilliSecond)
    {
      PlayerPrefs.SetInt("BestTime+-" + levelNumber, timeInMilliSecond);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Get the track results.
    /// </summary>
    public static TrackResultInfo GetTrackResultsPlus(int levelNumber)
    {
      TrackResultInfo trackRes  = new TrackResultInfo();
      trackRes.levelID          = levelNumber;
      trackRes.isLevelLocked    = CEGameManager.IsLevelLockedPlus(levelNumber);
      trackRes.bestTime         = CEGameManager.GetLevelBestTimePlus(levelNumber);
      trackRes.levelCompletionEasy      = CEGameManager.GetLevelCompletionPlus(levelNumber);
      // Plus mode tracks a single completion. Medium and hard stay at the struct default of 0.
      trackRes.isLevelCompleted = trackRes.levelCompletionEasy > 0;
      return trackRes;
    }

    /// <summary>
    /// Get the final player position for the desired level - In-Game Plus
    /// 1 for first, 2 for second , 3 for third, 4 for last
    /// If -1, the track has not been played yet.
    /// </summary>
    public static int GetLevelBestPositionPlus(int levelNumber)
    {
      if (PlayerPrefs.HasKey("BestPosition+-" + levelNumber))
      {
        return PlayerPrefs.GetInt("BestPosition+-" + levelNumber);
      }

      PlayerPrefs.SetInt("BestPosition+-" + levelNumber, -1);
      PlayerPrefs.Save();
      return -1;
    }

    /// <summary>
    /// Set a level's final position - In-Game Plus
    /// 1 for first , 2 for second , 3 for third, 4 for last
    /// </summary>
    public static void SetLevelBestPositionPlus(int levelNumber, int bestPosition)
    {
      PlayerPrefs.SetInt("BestPosition+-" + levelNumber, bestPosition);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Find out what is the final level to play - In-Game Plus
    /// </summary>
    public static int GetLastUnlockedLevelPlus()
    {
      if (PlayerPrefs.HasKey("LastUnlocked+"))
      {
        // Same clamp as GetLastUnlockedLevel, on the plus keys.
        return Mathf.Min(Instance.GetLevelsNumber() - 1, PlayerPrefs.GetInt("LastUnlocked+"));
      }

      SetLastUnlockedLevelPlus(1);
      return 1;
    }

    /// <summary>
    /// Unlock a new level - In-Game Plus
    /// </summary>
    public static void SetLastUnlockedLevelPlus(int lastLevelUnlocked)
    {
      PlayerPrefs.SetInt("LastUnlocked+", lastLevelUnlocked);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Try to set the final level to play - In-Game Plus
    /// </summary>
    public static void TryUpdateLastUnlockedLevelPlus(int lastLevelUnlocked)
    {
      if (CEGameManager.GetLastUnlockedLevelPlus() < lastLevelUnlocked)
      {
        CEGameManager.SetLastUnlockedLevelPlus(lastLevelUnlocked);
      }
    }

    #endregion


    #region camera view

    public static int GetPreferredCameraView()
    {
      // View 0 is used until a preference is saved.
      return PlayerPrefs.GetInt("CameraView", 0);
    }

    public static void SetPreferredCameraView(int cameraViewIdx)
    {
      PlayerPrefs.SetInt("CameraView", cameraViewIdx);
      PlayerPrefs.Save();
    }

    #endregion

  }
