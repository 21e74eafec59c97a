/// <summary>
/// Drift settings of a vehicle, with the current drift angle.
/// </summary>
[System.Serializable]
public class DriftInfo
{
  /// <summary>
  /// Whether the vehicle may drift.
  /// </summary>
  public bool m_canDrift;

  /// <summary>
  /// Speed above which a drift can begin.
  /// </summary>
  public float m_minSpeedToDrift;

  /// <summary>
  /// Current angle between heading and velocity, in degrees.
  /// </summary>
  public float m_currentDriftAngle;

  /// <summary>
  /// Largest drift angle, in degrees.
  /// </summary>
  public float m_maxDriftAngle;

  /// <summary>
  /// Strength of the yaw given while drifting.
  /// </summary>
  public float m_driftRotationCoef;

  /// <summary>
  /// Brake multiplier while drifting.
  /// </summary>
  public float m_driftingBrakeModifier;

  /// <summary>
  /// Motor force multiplier while drifting.
  /// </summary>
  public float m_driftMotorForceMultiplier;

  /// <summary>
  /// Forward push while drifting.
  /// </summary>
  public float m_longitudinalForceCoef;

  /// <summary>
  /// How fast, per second of drift, the drift multipliers are blended in.
  /// </summary>
  public float m_driftLerpCoef;

  /// <summary>
  /// Steering multiplier while drifting.
  /// </summary>
  public float m_steerAngleMultiplier;
}
