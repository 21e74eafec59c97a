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
  /// Sets up the track once it is instantiated, before the vehicles are loaded.
  /// </summary>
  public void LoadTrack()
  {
    throw new System.NotImplementedException("step 5");
  }

  #endregion
}
