using UnityEngine;

/// <summary>
/// Handicaps of an off-road ground, known by its physic material; the road itself has none (null).
/// </summary>
[System.Serializable]
public class FieldType
{
  /// <summary>
  /// The physic material of the ground's colliders.
  /// </summary>
  public PhysicMaterial material;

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
