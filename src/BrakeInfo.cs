/// <summary>
/// Brake settings of a vehicle, with the time the current braking began.
/// </summary>
[System.Serializable]
public class BrakeInfo
{
  /// <summary>
  /// Time the current braking began, -1 when not braking.
  /// </summary>
  public float m_brakeBeginTime;

  /// <summary>
  /// Brake force at the start of a braking.
  /// </summary>
  public float m_minBrakeForce;

  /// <summary>
  /// Multiplier of the brake force.
  /// </summary>
  public float m_brakeForceMultiplier;

  /// <summary>
  /// Time over which the brake force ramps up to full.
  /// </summary>
  public float m_maxBrakeTime;

  /// <summary>
  /// Speed under which the vehicle counts as stopped.
  /// </summary>
  public float m_stopMovingSpeed;

  /// <summary>
  /// Time stopped with the brake held before the vehicle reverses.
  /// </summary>
  public float m_timeBeforeReverse;

  /// <summary>
  /// Steering multiplier while braking.
  /// </summary>
  public float m_turnMuliplier;
}
