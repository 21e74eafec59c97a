using UnityEngine;

/// <summary>
/// A vehicle's sound effects: numbered sounds and the skid sound.
/// </summary>
public class CEVehicleSoundFxManager : MonoBehaviour
{
  #region public methods

  /// <summary>
  /// Plays the sound of that index at that pitch; one that can be interrupted gives way to the
  /// next sound.
  /// </summary>
  public void PlaySound(int soundIdx, bool canBeInterrupt, float pitch)
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Turns the vehicle's sounds on or off.
  /// </summary>
  public void Enable(bool enable)
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Starts or stops the skid sound, at an intensity from 0 to 1.
  /// </summary>
  public void Skid(bool isSkidding, float intensity)
  {
    throw new System.NotImplementedException("step 4");
  }

  #endregion
}
