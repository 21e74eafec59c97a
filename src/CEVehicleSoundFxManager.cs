using UnityEngine;

/// <summary>
/// A vehicle's sound effects: numbered sounds and the skid sound.
/// </summary>
public class CEVehicleSoundFxManager : MonoBehaviour
{
  #region serialized data

  /// <summary>
  /// Plays the numbered sounds.
  /// </summary>
  [SerializeField]
  private AudioSource m_fxSource;

  /// <summary>
  /// Plays the skid sound, looping.
  /// </summary>
  [SerializeField]
  private AudioSource m_skidSource;

  /// <summary>
  /// The numbered sounds.
  /// </summary>
  [SerializeField]
  private AudioClip[] m_sounds;

  /// <summary>
  /// Volume of the skid sound at full intensity.
  /// </summary>
  [SerializeField]
  private float m_maxSkidVolume = 1.0f;

  #endregion

  #region variables

  /// <summary>
  /// Whether the vehicle's sounds are on.
  /// </summary>
  private bool m_isEnabled = true;

  /// <summary>
  /// Whether the sound playing may give way to the next one.
  /// </summary>
  private bool m_canCurrentSoundBeInterrupted = true;

  #endregion

  #region public methods

  /// <summary>
  /// Plays the sound of that index at that pitch; one that can be interrupted gives way to the
  /// next sound, another one plays to its end.
  /// </summary>
  public void PlaySound(int soundIdx, bool canBeInterrupt, float pitch)
  {
    if (!m_isEnabled || (m_fxSource.isPlaying && !m_canCurrentSoundBeInterrupted))
    {
      return;
    }

    m_fxSource.clip = m_sounds[soundIdx];
    m_fxSource.pitch = pitch;
    m_fxSource.Play();
    m_canCurrentSoundBeInterrupted = canBeInterrupt;
  }

  /// <summary>
  /// Turns the vehicle's sounds on or off; off stops those playing.
  /// </summary>
  public void Enable(bool enable)
  {
    m_isEnabled = enable;

    if (!enable)
    {
      m_fxSource.Stop();
      m_skidSource.Stop();
    }
  }

  /// <summary>
  /// Starts or stops the skid sound, at an intensity from 0 to 1.
  /// </summary>
  public void Skid(bool isSkidding, float intensity)
  {
    if (isSkidding && m_isEnabled)
    {
      m_skidSource.volume = intensity * m_maxSkidVolume;
      if (!m_skidSource.isPlaying)
      {
        m_skidSource.Play();
      }
    }
    else if (m_skidSource.isPlaying)
    {
      m_skidSource.Stop();
    }
  }

  #endregion
}
