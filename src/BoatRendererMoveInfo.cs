using UnityEngine;

/// <summary>
/// How a boat's model bounces on the waves, rolls and leans into turns, with the current state of
/// those moves. Angles are in degrees.
/// </summary>
[System.Serializable]
public class BoatRendererMoveInfo
{
  #region settings

  /// <summary>
  /// Share of top speed under which no bounce begins.
  /// </summary>
  public float minSpeedCoefToJump;

  /// <summary>
  /// Chance per update that a bounce begins.
  /// </summary>
  public float chancesToJump;

  /// <summary>
  /// Largest pitch (x) and roll (z) speeds.
  /// </summary>
  public Vector3 maxRotationSpeed;

  /// <summary>
  /// Multipliers of maxRotationSpeed, per axis.
  /// </summary>
  public Vector3 rotationVelocityCoefs;

  /// <summary>
  /// Pull that brings the pitch back during a bounce.
  /// </summary>
  public float upMoveAcceleration;

  /// <summary>
  /// How much of the model's height the pitch lifts it by.
  /// </summary>
  public float verticalCoef;

  /// <summary>
  /// Rebound speed under which a bounce ends.
  /// </summary>
  public float minVelocityToBounce;

  /// <summary>
  /// Chance per update that a roll begins.
  /// </summary>
  public float lateralRotationFreq;

  /// <summary>
  /// Pull that brings the roll back to the centre.
  /// </summary>
  public float centerForce;

  /// <summary>
  /// Share of roll speed kept when the roll swings to the other side.
  /// </summary>
  public float lateralBounceDecreaseCoef;

  /// <summary>
  /// Speed of the lean into a turn.
  /// </summary>
  public float steerRotationSpeed;

  /// <summary>
  /// Largest lean into a turn.
  /// </summary>
  public float maxSteerAngle;

  #endregion

  #region state

  /// <summary>
  /// Local position of the model at rest.
  /// </summary>
  public Vector3 defaultRendererLocalPosition;

  /// <summary>
  /// Local rotation of the model at rest.
  /// </summary>
  public Vector3 defaultRendererLocalRotation;

  /// <summary>
  /// Current offset of the model from its rest position.
  /// </summary>
  public Vector3 currentRendererPositionOffset;

  /// <summary>
  /// Current offset of the model from its rest rotation.
  /// </summary>
  public Vector3 currentRendererRotationOffset;

  /// <summary>
  /// Current pitch (x) and roll (z) speeds.
  /// </summary>
  public Vector3 currentRotationSpeed;

  /// <summary>
  /// Time since the current bounce phase began.
  /// </summary>
  public float currentJumpTime;

  /// <summary>
  /// Whether the model is on the rebound of a bounce.
  /// </summary>
  public bool isGoingUp;

  /// <summary>
  /// Time since the current roll phase began.
  /// </summary>
  public float currentRotationTime;

  /// <summary>
  /// Side of the current roll: -1 or 1.
  /// </summary>
  public float lastLateralRotationSide;

  /// <summary>
  /// Current lean into a turn.
  /// </summary>
  public float currentSteerAngle;

  #endregion
}
