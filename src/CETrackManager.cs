using UnityEngine;
using System.Collections;

/// <summary>
/// Runs a race: spawns the vehicles on the loaded track, counts down to the start, follows each
/// vehicle's checkpoints, laps and place, ends the race of a vehicle after the level's laps,
/// respawns vehicles, counts collectibles and turbos, and loads the result popup and the end-game
/// screen.
/// </summary>
public class CETrackManager : Singleton<CETrackManager>
{
  #region nested types

  /// <summary>
  /// The player's result: place and number of cars in the race.
  /// </summary>
  public struct ResultsInfo
  {
    /// <summary>
    /// The player's place, 1 for first.
    /// </summary>
    public int carPosition;

    /// <summary>
    /// The number of cars in the race.
    /// </summary>
    public int carsTotalNumber;
  }

  #endregion

  #region constants

  /// <summary>
  /// Speed, in m/s, above which moving against the track counts as driving the wrong way.
  /// </summary>
  private const float C_WRONG_WAY_MIN_SPEED = 2.0f;

  #endregion

  #region serialized data

  /// <summary>
  /// Resources folder of the vehicle prefabs, prefixed to their names.
  /// </summary>
  public string m_vehicleResourcesPath;

  /// <summary>
  /// Multiplier of the AI vehicles' acceleration.
  /// </summary>
  public float m_AIAccelerationCoef = 1.0f;

  /// <summary>
  /// Multiplier of the speeds the speed needle shows.
  /// </summary>
  public float m_showedSpeedMultiplicator = 1.0f;

  /// <summary>
  /// Distance from a checkpoint within which a vehicle has reached it.
  /// </summary>
  [SerializeField]
  private float m_checkpointRadius = 15.0f;

  #endregion

  #region race state

  /// <summary>
  /// Every vehicle of the race, the player's last.
  /// </summary>
  public CEVehicle[] m_vehicles;

  /// <summary>
  /// The vehicles' positions, in the order of CEAIVehicleController.s_carsInRace.
  /// </summary>
  public Vector3[] m_carPositions;

  /// <summary>
  /// The player's vehicle.
  /// </summary>
  private CEVehicle m_playerCar;

  /// <summary>
  /// The number of checkpoints each vehicle has reached since the start, in m_vehicles order.
  /// </summary>
  private int[] m_reachedCheckpoints;

  /// <summary>
  /// Whether each vehicle has ended its race, in m_vehicles order.
  /// </summary>
  private bool[] m_hasFinished;

  /// <summary>
  /// The number of vehicles that have ended their race.
  /// </summary>
  private int m_finishedCnt;

  /// <summary>
  /// The laps of the level.
  /// </summary>
  private int m_lapsToWin;

  /// <summary>
  /// The time the countdown ends and the vehicles go.
  /// </summary>
  private float m_goTime;

  /// <summary>
  /// The collectibles the player has picked up in this race.
  /// </summary>
  private int m_collectedCollectibles;

  /// <summary>
  /// The player's result, once the player's race is over.
  /// </summary>
  private ResultsInfo m_resultsInfo;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_vehicles = null;
    m_carPositions = null;
    m_playerCar = null;
  }

  /// <summary>
  /// Follows every vehicle's checkpoints, then the places, and ends the race of the vehicles other
  /// than the player's once they have done the level's laps (the player's ends with its lap).
  /// </summary>
  void Update()
  {
    if (m_vehicles == null)
    {
      return;
    }

    for (int i = 0; i < m_vehicles.Length; i++)
    {
      m_carPositions[i] = m_vehicles[i].GetPosition();
      if (!m_hasFinished[i])
      {
        UpdateCheckpoint(i);
      }
    }

    UpdateRacePositions();

    for (int i = 0; i < m_vehicles.Length; i++)
    {
      if (m_vehicles[i] != m_playerCar && !m_hasFinished[i] && m_vehicles[i].m_currentLap >= m_lapsToWin)
      {
        EndRace(i);
      }
    }
  }

  #endregion

  #region public methods

  /// <summary>
  /// Loads the result popup prefab (CEGameManager.m_pathToResultPopupPrefab) at that position.
  /// </summary>
  public static CEResultPopup LoadResultPopup(Vector3 position)
  {
    GameObject popup = Instantiate(Resources.Load(Singleton<CEGameManager>.Instance.m_pathToResultPopupPrefab), position, Quaternion.identity) as GameObject;
    return popup.GetComponent<CEResultPopup>();
  }

  /// <summary>
  /// Loads the end-game screen prefab (CEGameManager.m_pathToResultEndGameScreenPrefab) at that
  /// position.
  /// </summary>
  public static CEEndGameScreen LoadEndGameScreen(Vector3 position)
  {
    GameObject screen = Instantiate(Resources.Load(Singleton<CEGameManager>.Instance.m_pathToResultEndGameScreenPrefab), position, Quaternion.identity) as GameObject;
    return screen.GetComponent<CEEndGameScreen>();
  }

  /// <summary>
  /// Spawns the race's vehicles on the track through the scene's vehicle loader (the level's
  /// opponents, then the player), tells the game-specific info and the loader, hands the player's
  /// car to the game camera (and to the speed counter when the scene shows one), lays the
  /// collectibles when the scene has some, then counts down to the start.
  /// </summary>
  public void LoadVehicles(TGTrackContainer track)
  {
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    CEGameManager.LevelInfo levelInfo = CEGameManager.IsInGamePlusMode() ? gameManager.GetCurrentLevelInfoPlus() : gameManager.GetCurrentLevelInfo();

    m_lapsToWin = levelInfo.lapsToWin;
    CEAIVehicleController.s_lapsNumber = m_lapsToWin;
    CEVehicle.s_checkpointsCnt = Singleton<CECheckpointsContainer>.Instance.GetCheckpointsArray().Length;

    int vehiclesCnt = levelInfo.opponents.Length + 1;
    m_vehicles = new CEVehicle[vehiclesCnt];
    m_carPositions = new Vector3[vehiclesCnt];
    m_reachedCheckpoints = new int[vehiclesCnt];
    m_hasFinished = new bool[vehiclesCnt];

    CEIVehicleLoader vehicleLoader = Singleton<CEIVehicleLoader>.Instance;
    vehicleLoader.LoadVehicles(track, m_vehicles, ref m_playerCar, levelInfo);
    for (int i = 0; i < vehiclesCnt; i++)
    {
      m_carPositions[i] = m_vehicles[i].GetPosition();
    }

    Singleton<CEIGameSpecificInfo>.Instance.OnCarsLoaded();
    vehicleLoader.OnTrackLoaded(Singleton<CESceneManager>.Instance.GetTrackIdx());
    CEGameCamera.Instance.SetTarget(m_playerCar.transform, m_playerCar.GetTopSpeed());
    if (Singleton<SpeedCounterDebug>.Instance != null)
    {
      Singleton<SpeedCounterDebug>.Instance.m_rigidBody = m_playerCar.rigidbody;
    }
    if (CECollectiblesManager.Instance != null)
    {
      CECollectiblesManager.Instance.LoadCollectiblePrefabs();
    }
    RefreshTurboButton();

    StartCoroutine(CountDown(gameManager.GetCountdownSettings().timeBeforeGo));
  }

  /// <summary>
  /// Instantiates the vehicle prefab at that Resources path on a starting position, facing as it
  /// does.
  /// </summary>
  public CEVehicle SpawnVehicle(string resourcePath, Transform startingPosition, bool isPlayer, int gridIndex)
  {
    GameObject vehicle = Instantiate(Resources.Load(resourcePath), startingPosition.position, startingPosition.rotation) as GameObject;
    return vehicle.GetComponent<CEVehicle>();
  }

  /// <summary>
  /// The player's vehicle.
  /// </summary>
  public CEVehicle GetPlayerCar()
  {
    return m_playerCar;
  }

  /// <summary>
  /// The first checkpoint of the track.
  /// </summary>
  public CECheckpointsContainer.RunTimeCheckpoint GetFirstCheckpoint()
  {
    return CECheckpointsContainer.Instance.GetFirstCheckpoint();
  }

  /// <summary>
  /// The position of the checkpoint of that id.
  /// </summary>
  public Vector3 GetCheckpointPosition(int checkpointId)
  {
    return CECheckpointsContainer.Instance.GetCheckpointsArray()[checkpointId].position;
  }

  /// <summary>
  /// Called when the player's lap count goes up: after the level's laps, the player's race is
  /// over: the car brakes, the buttons go, collecting stops, the progress is saved, and the
  /// game-specific info shows the result with the player's place.
  /// </summary>
  public void OnPlayerLapIncreased(CEVehicle vehicle)
  {
    if (vehicle.m_currentLap < m_lapsToWin)
    {
      return;
    }

    EndRace(System.Array.IndexOf(m_vehicles, vehicle));
    Singleton<CEGameButtonsManager>.Instance.HideAll();
    CECollectible.StopCollection();
    CEAmbientSound.OnTrackEnd();

    m_resultsInfo.carPosition = vehicle.m_currentRacePosition;
    m_resultsInfo.carsTotalNumber = m_vehicles.Length;
    SaveProgress(m_resultsInfo.carPosition, (int)((Time.time - m_goTime) * 1000.0f));
    Singleton<CEIGameSpecificInfo>.Instance.OnRaceEnd(m_resultsInfo);
  }

  /// <summary>
  /// Moves a stuck or airborne vehicle back onto the track, at the last checkpoint it reached,
  /// facing the one it is heading for; returns whether it was.
  /// </summary>
  public bool TryRespawnCar(CEVehicle vehicle)
  {
    CECheckpointsContainer.RunTimeCheckpoint[] checkpoints = CECheckpointsContainer.Instance.GetCheckpointsArray();
    CECheckpointsContainer.RunTimeCheckpoint nextCheckpoint = vehicle.m_currentCheckpoint;
    vehicle.RespawnCar(checkpoints[(nextCheckpoint.id + checkpoints.Length - 1) % checkpoints.Length].position, nextCheckpoint.position);
    return true;
  }

  /// <summary>
  /// Called when the player picks up a collectible.
  /// </summary>
  public void OnCollectibleCollected()
  {
    m_collectedCollectibles++;
  }

  /// <summary>
  /// The number of collectibles the player has picked up in this race.
  /// </summary>
  public int GetCollectedCollectibles()
  {
    return m_collectedCollectibles;
  }

  /// <summary>
  /// Called when the player uses a turbo: one fewer is left.
  /// </summary>
  public void OnTurboUsed()
  {
    CEGameManager.SetTurboCnt(CEGameManager.GetTurboCnt() - 1);
    RefreshTurboButton();
  }

  /// <summary>
  /// Called once the result popup covers the race: the vehicles stop being run.
  /// </summary>
  public void OnRaceNotVisible()
  {
    foreach (CEVehicle vehicle in m_vehicles)
    {
      vehicle.gameObject.SetActive(false);
    }
  }

  #endregion

  #region private methods

  /// <summary>
  /// Waits for the countdown, then starts every vehicle; the turbo button, which the buttons'
  /// configuration has set up meanwhile, shows the turbos left again.
  /// </summary>
  private IEnumerator CountDown(float timeBeforeGo)
  {
    m_goTime = Time.time + timeBeforeGo;
    yield return new WaitForSeconds(timeBeforeGo);

    foreach (CEVehicle vehicle in m_vehicles)
    {
      vehicle.BeginRace();
    }
    RefreshTurboButton();
  }

  /// <summary>
  /// The vehicle's distance to the checkpoint it heads for; within the radius it has reached it
  /// and heads for the next, and past the last one its next crossing of the start line counts a
  /// lap. Moving against the way from its last checkpoint to the next is the wrong way.
  /// </summary>
  private void UpdateCheckpoint(int vehicleIdx)
  {
    CEVehicle vehicle = m_vehicles[vehicleIdx];
    CECheckpointsContainer.RunTimeCheckpoint[] checkpoints = CECheckpointsContainer.Instance.GetCheckpointsArray();
    CECheckpointsContainer.RunTimeCheckpoint checkpoint = vehicle.m_currentCheckpoint;
    Vector3 position = m_carPositions[vehicleIdx];

    vehicle.m_sqrDistanceToCheckpoint = (checkpoint.position - position).sqrMagnitude;
    if (vehicle.m_sqrDistanceToCheckpoint < m_checkpointRadius * m_checkpointRadius)
    {
      m_reachedCheckpoints[vehicleIdx]++;
      if (checkpoint.id == checkpoints.Length - 1)
      {
        vehicle.CanIncreaseLap();
      }
      checkpoint = checkpoints[(checkpoint.id + 1) % checkpoints.Length];
      vehicle.m_currentCheckpoint = checkpoint;
      vehicle.m_sqrDistanceToCheckpoint = (checkpoint.position - position).sqrMagnitude;
    }

    Vector3 trackDirection = checkpoint.position - checkpoints[(checkpoint.id + checkpoints.Length - 1) % checkpoints.Length].position;
    vehicle.m_isInWrongWay = Vector3.Dot(vehicle.rigidbody.velocity, trackDirection.normalized) < -C_WRONG_WAY_MIN_SPEED;
  }

  /// <summary>
  /// The places of the vehicles still racing, after those that have ended their race: the more
  /// checkpoints reached, then the nearer to the next one, the better.
  /// </summary>
  private void UpdateRacePositions()
  {
    int[] order = new int[m_vehicles.Length - m_finishedCnt];
    int racingCnt = 0;
    for (int i = 0; i < m_vehicles.Length; i++)
    {
      if (m_hasFinished[i])
      {
        continue;
      }

      int j = racingCnt;
      while (j > 0 && IsAhead(i, order[j - 1]))
      {
        order[j] = order[j - 1];
        j--;
      }
      order[j] = i;
      racingCnt++;
    }

    for (int k = 0; k < racingCnt; k++)
    {
      m_vehicles[order[k]].m_currentRacePosition = m_finishedCnt + k + 1;
    }
  }

  /// <summary>
  /// Whether the first vehicle is ahead of the second.
  /// </summary>
  private bool IsAhead(int vehicleIdx, int otherIdx)
  {
    if (m_reachedCheckpoints[vehicleIdx] != m_reachedCheckpoints[otherIdx])
    {
      return m_reachedCheckpoints[vehicleIdx] > m_reachedCheckpoints[otherIdx];
    }
    return m_vehicles[vehicleIdx].m_sqrDistanceToCheckpoint < m_vehicles[otherIdx].m_sqrDistanceToCheckpoint;
  }

  /// <summary>
  /// Ends the race of that vehicle: its place is its order of arrival, and it brakes.
  /// </summary>
  private void EndRace(int vehicleIdx)
  {
    m_hasFinished[vehicleIdx] = true;
    m_finishedCnt++;
    m_vehicles[vehicleIdx].m_currentRacePosition = m_finishedCnt;
    m_vehicles[vehicleIdx].OnEndRace();
  }

  /// <summary>
  /// Keeps the player's best place (per difficulty, or on the plus keys in plus mode) and best
  /// time of the level when better; a winning place (the level's minPosToWin or better) unlocks
  /// the next level.
  /// </summary>
  private void SaveProgress(int place, int timeInMilliseconds)
  {
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    int levelNumber = Singleton<CESceneManager>.Instance.GetTrackIdx();
    bool isPlusMode = CEGameManager.IsInGamePlusMode();
    CEGameManager.LevelInfo levelInfo = isPlusMode ? gameManager.GetCurrentLevelInfoPlus() : gameManager.GetCurrentLevelInfo();
    bool unlocksNextLevel = place <= levelInfo.minPosToWin && levelNumber < gameManager.GetLevelsNumber();

    if (!isPlusMode)
    {
      int difficulty = CEOptionsManager.GetDifficulty();
      int bestPosition = CEGameManager.GetLevelBestPositionPerDifficulty(levelNumber, difficulty);
      if (bestPosition < 0 || place < bestPosition)
      {
        CEGameManager.SetLevelBestPositionPerDifficulty(levelNumber, place, difficulty);
      }
      if (timeInMilliseconds < CEGameManager.GetLevelBestTime(levelNumber))
      {
        CEGameManager.SetLevelBestTime(levelNumber, timeInMilliseconds);
      }
      if (unlocksNextLevel)
      {
        CEGameManager.SetLevelLocked(levelNumber + 1, false);
        CEGameManager.TryUpdateLastUnlockedLevel(levelNumber + 1);
      }
    }
    else
    {
      int bestPosition = CEGameManager.GetLevelBestPositionPlus(levelNumber);
      if (bestPosition < 0 || place < bestPosition)
      {
        CEGameManager.SetLevelBestPositionPlus(levelNumber, place);
      }
      if (timeInMilliseconds < CEGameManager.GetLevelBestTimePlus(levelNumber))
      {
        CEGameManager.SetLevelBestTimePlus(levelNumber, timeInMilliseconds);
      }
      if (unlocksNextLevel)
      {
        CEGameManager.SetLevelLockedPlus(levelNumber + 1, false);
        CEGameManager.TryUpdateLastUnlockedLevelPlus(levelNumber + 1);
      }
    }
  }

  /// <summary>
  /// Shows the turbos left on the turbo button; with none left it lets go and takes no more
  /// touches.
  /// </summary>
  private void RefreshTurboButton()
  {
    EZGuiInputZone turboButton = Singleton<CEGameButtonsManager>.Instance.TurboButton;
    if (turboButton == null)
    {
      return;
    }

    int turboCnt = CEGameManager.GetTurboCnt();
    turboButton.SetText(turboCnt.ToString());
    if (turboCnt <= 0)
    {
      turboButton.OnClickEnd();
      turboButton.SetEnabled(false);
    }
  }

  #endregion
}
