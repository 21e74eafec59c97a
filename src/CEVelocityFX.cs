using UnityEngine;

/// <summary>
/// A boat's speed effect: particles whose emission and length follow the boat's speed.
/// </summary>
public class CEVelocityFX : MonoBehaviour
{
  #region serialized data

  /// <summary>
  /// The particles.
  /// </summary>
  [SerializeField]
  private ParticleSystem m_particles;

  /// <summary>
  /// Share of top speed under which the effect stops.
  /// </summary>
  [SerializeField]
  private float m_minVelocityCoef = 0.1f;

  /// <summary>
  /// Number of particles at top speed and the highest quality.
  /// </summary>
  [SerializeField]
  private int m_maxParticles = 50;

  /// <summary>
  /// Particle lifetime at top speed.
  /// </summary>
  [SerializeField]
  private float m_maxLifetime = 1.0f;

  #endregion

  #region variables

  /// <summary>
  /// Whether the effect is shown at the current quality.
  /// </summary>
  public bool m_canBeDisplayed;

  /// <summary>
  /// Share of m_maxParticles the quality allows.
  /// </summary>
  private float m_qualityCoef = 1.0f;

  #endregion

  #region messages

  private void OnDestroy()
  {
    m_particles = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Prepares the effect for the quality level given (CEQualityManager.GetQualitySettings()): the
  /// lower the quality, the fewer particles.
  /// </summary>
  public void Init(int quality)
  {
    m_canBeDisplayed = m_particles != null;
    m_qualityCoef = (quality + 1.0f) / ((int)CEQualityManager.QualityType.HIGH + 1.0f);

    if (m_canBeDisplayed)
    {
      m_particles.Stop();
    }
  }

  /// <summary>
  /// Updates the effect for the speed given as a share of top speed.
  /// </summary>
  public void UpdateFx(float velocityCoef)
  {
    if (velocityCoef > m_minVelocityCoef)
    {
      if (!m_particles.isPlaying)
      {
        m_particles.Play();
      }
      m_particles.maxParticles = Mathf.RoundToInt(m_maxParticles * m_qualityCoef * velocityCoef);
      m_particles.startLifetime = m_maxLifetime * velocityCoef;
    }
    else if (m_particles.isPlaying)
    {
      m_particles.Stop();
    }
  }

  #endregion
}
