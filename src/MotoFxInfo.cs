using UnityEngine;

/// <summary>
/// Skid smoke of a motorbike: one particle system per wheel and how speed and slip shape the
/// smoke.
/// </summary>
[System.Serializable]
public class MotoFxInfo
{
  /// <summary>
  /// Smoke of the front wheel.
  /// </summary>
  public ParticleSystem skidmarkSmokeFront;

  /// <summary>
  /// Smoke of the rear wheel.
  /// </summary>
  public ParticleSystem skidmarkSmokeRear;

  /// <summary>
  /// Smoke particle speed at low speed.
  /// </summary>
  public float minSmokeParticlesSpeed;

  /// <summary>
  /// Smoke particle speed at top speed.
  /// </summary>
  public float maxSmokeParticlesSpeed;

  /// <summary>
  /// Speed from which the smoke particle speed grows.
  /// </summary>
  public float minSpeedToSmokeSpeed;

  /// <summary>
  /// Smoke particle size at the slip threshold.
  /// </summary>
  public float minSmokeSize;

  /// <summary>
  /// Smoke particle size at full slip.
  /// </summary>
  public float maxSmokeSize;
}
