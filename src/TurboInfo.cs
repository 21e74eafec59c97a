/// <summary>
/// Turbo settings of a vehicle.
/// </summary>
[System.Serializable]
public class TurboInfo
{
  /// <summary>
  /// Acceleration multiplier while the turbo is on.
  /// </summary>
  public float accelerationCoef;

  /// <summary>
  /// Top speed multiplier while the turbo is on.
  /// </summary>
  public float maxSpeedCoef;
}
