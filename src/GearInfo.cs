using UnityEngine;

/// <summary>
/// One gear of a GearsInfo.
/// </summary>
[System.Serializable]
public class GearInfo
{
  /// <summary>
  /// Top speed in this gear, in metres per second.
  /// </summary>
  public float maxGearSpeed;

  /// <summary>
  /// Torque along the gear's speed range.
  /// </summary>
  public AnimationCurve torque;

  /// <summary>
  /// Multiplier of the torque curve.
  /// </summary>
  public float torqueMultiplier;
}
