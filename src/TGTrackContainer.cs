using UnityEngine;

/// <summary>
/// Root of a track prefab: the track's parts and its starting positions.
/// </summary>
public class TGTrackContainer : MonoBehaviour
{
  #region serialized data

  /// <summary>
  /// The track's starting positions.
  /// </summary>
  public CEStartingPositionsContainer m_startingPositions;

  #endregion

  #region public methods

  /// <summary>
  /// Sets up the track once it is instantiated, before the vehicles are loaded: its checkpoints
  /// are numbered in their order along the track, the ids the vehicles and the track manager look
  /// them up by (the next one after the last being the first).
  /// </summary>
  public void LoadTrack()
  {
    CECheckpointsContainer.RunTimeCheckpoint[] checkpoints = GetComponentInChildren<CECheckpointsContainer>().GetCheckpointsArray();
    for (int i = 0; i < checkpoints.Length; i++)
    {
      checkpoints[i].id = i;
    }
  }

  #endregion
}
