/// <summary>
/// Slipstream state of a vehicle: whether it drives in another's wake, and the throttle
/// multiplier that gives.
/// </summary>
[System.Serializable]
public class AspirationInfo
{
  /// <summary>
  /// Whether the vehicle is in another vehicle's wake.
  /// </summary>
  public bool isAspired;

  /// <summary>
  /// Throttle multiplier from the wake.
  /// </summary>
  public float currentAspirationCoef;
}
