/// <summary>
/// Handicaps of an off-road ground; the road itself has none (null).
/// </summary>
[System.Serializable]
public class FieldType
{
  /// <summary>
  /// Braking force of the ground.
  /// </summary>
  public float brakeForce;

  /// <summary>
  /// Throttle handicap of the ground.
  /// </summary>
  public float throttleHandicap;

  /// <summary>
  /// Steering handicap of the ground.
  /// </summary>
  public float steerHandicap;
}
