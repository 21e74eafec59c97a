using UnityEngine;

/// <summary>
/// Skid smoke of a car: one particle system per wheel and how speed and slip shape the smoke.
/// </summary>
[System.Serializable]
public class CarFxInfo
{
  /// <summary>
  /// Smoke of the front left wheel.
  /// </summary>
  public ParticleSystem skidmarkSmokeFL;

  /// <summary>
  /// Smoke of the front right wheel.
  /// </summary>
  public ParticleSystem skidmarkSmokeFR;

  /// <summary>
  /// Smoke of the rear left wheel.
  /// </summary>
  public ParticleSystem skidmarkSmokeRL;

  /// <summary>
  /// Smoke of the rear right wheel.
  /// </summary>
  public ParticleSystem skidmarkSmokeRR;

  /// <summary>
  /// Smoke particle speed at low car speed.
  /// </summary>
  public float minSmokeParticlesSpeed;

  /// <summary>
  /// Smoke particle speed at top speed.
  /// </summary>
  public float maxSmokeParticlesSpeed;

  /// <summary>
  /// Car speed from which the smoke particle speed grows.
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
