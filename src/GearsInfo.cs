using UnityEngine;

/// <summary>
/// Gearbox and speed settings of a vehicle. Speeds are in metres per second.
/// </summary>
[System.Serializable]
public class GearsInfo
{
  /// <summary>
  /// Top speed.
  /// </summary>
  public float m_topSpeed;

  /// <summary>
  /// The gears; index 0 is neutral and caps the reverse speed, 1 and up are the forward gears.
  /// </summary>
  public GearInfo[] m_gears;

  /// <summary>
  /// The number of gears, neutral included: the top gear is m_gearsNumber - 1.
  /// </summary>
  public int m_gearsNumber;

  /// <summary>
  /// Share of the previous gear's top speed at which a gear's torque curve begins.
  /// </summary>
  public float m_maxSpeedPercentNextGear;

  /// <summary>
  /// Multiplier of every gear's torque.
  /// </summary>
  public float m_accelerationMultiplier;

  /// <summary>
  /// Lowest point of the first gear's torque curve used when starting in neutral.
  /// </summary>
  public float m_accelerationAtStart;

  /// <summary>
  /// Force pushing the vehicle backwards.
  /// </summary>
  public float m_reverseForce;

  /// <summary>
  /// Largest steering angle, in degrees.
  /// </summary>
  public float m_maxTurnDegrees;
}
