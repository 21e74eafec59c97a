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

  /// <summary>
  /// Seconds the turbo stays on.
  /// </summary>
  public float duration;

  /// <summary>
  /// Seconds after the turbo turns off before it may be turned on again.
  /// </summary>
  public float rechargeTime;
}
