using UnityEngine;

/// <summary>
/// Runs a race: spawns the vehicles on the loaded track, follows laps, collectibles and respawns,
/// and loads the result popup and the end-game screen.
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

  #endregion

  #region race state

  /// <summary>
  /// Every vehicle of the race.
  /// </summary>
  public CEVehicle[] m_vehicles;

  /// <summary>
  /// The vehicles' positions, in the order of CEAIVehicleController.s_carsInRace.
  /// </summary>
  public Vector3[] m_carPositions;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Loads the result popup prefab at that position.
  /// </summary>
  public static CEResultPopup LoadResultPopup(Vector3 position)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Loads the end-game screen prefab at that position.
  /// </summary>
  public static CEEndGameScreen LoadEndGameScreen(Vector3 position)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Spawns the race's vehicles on the track.
  /// </summary>
  public void LoadVehicles(TGTrackContainer track)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Instantiates the vehicle prefab at that Resources path on a starting position.
  /// </summary>
  public CEVehicle SpawnVehicle(string resourcePath, Transform startingPosition, bool isPlayer, int gridIndex)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// The player's vehicle.
  /// </summary>
  public CEVehicle GetPlayerCar()
  {
    throw new System.NotImplementedException("step 5");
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
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Called when the player's lap count goes up.
  /// </summary>
  public void OnPlayerLapIncreased(CEVehicle vehicle)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Moves a stuck or airborne vehicle back onto the track, if it may be; returns whether it was.
  /// </summary>
  public bool TryRespawnCar(CEVehicle vehicle)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Called when the player picks up a collectible.
  /// </summary>
  public void OnCollectibleCollected()
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// The number of collectibles the player has picked up in this race.
  /// </summary>
  public int GetCollectedCollectibles()
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Called when the player uses a turbo.
  /// </summary>
  public void OnTurboUsed()
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Called once the result popup covers the race.
  /// </summary>
  public void OnRaceNotVisible()
  {
    throw new System.NotImplementedException("step 5");
  }

  #endregion
}
