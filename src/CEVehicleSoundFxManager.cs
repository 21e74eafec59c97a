using UnityEngine;

/// <summary>
/// A vehicle's sounds: its engine, whose pitch follows the gear, numbered sounds and the skid
/// sound.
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
  /// Plays the skid sound, a short clip started again while the skid goes on, so that it dies
  /// away once the wheels stop skidding.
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

  /// <summary>
  /// Plays the engine sound, looping.
  /// </summary>
  [SerializeField]
  private AudioSource m_engineSource;

  /// <summary>
  /// Pitch of the engine at rest.
  /// </summary>
  [SerializeField]
  private float m_minEnginePitch = 0.6f;

  /// <summary>
  /// Pitch of the engine at full revs.
  /// </summary>
  [SerializeField]
  private float m_maxEnginePitch = 1.6f;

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

  /// <summary>
  /// The vehicle whose engine is heard.
  /// </summary>
  private CEVehicle m_vehicle;

  #endregion

  #region messages

  private void Awake()
  {
    m_vehicle = GetComponent<CEVehicle>();
  }

  private void OnDestroy()
  {
    m_vehicle = null;
    m_fxSource = null;
    m_skidSource = null;
    m_engineSource = null;
  }

  /// <summary>
  /// Each gear, neutral first, is taken to span an equal share of top speed; the engine's revs
  /// go from 0 to 1 across the current gear's share, so they climb through a gear and fall back
  /// when the next one comes in, and the pitch goes from its rest value to its full-revs value
  /// with them.
  /// </summary>
  private void Update()
  {
    if (!m_isEnabled)
    {
      return;
    }

    float gearSpan = m_vehicle.GetTopSpeed() / m_vehicle.GetGearsNumber();
    float revs = Mathf.Abs(m_vehicle.GetLocalVelocity().z) / gearSpan - m_vehicle.GetCurrentGear();
    m_engineSource.pitch = Mathf.Lerp(m_minEnginePitch, m_maxEnginePitch, revs);
  }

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
      m_engineSource.Stop();
    }
  }

  /// <summary>
  /// Plays the skid sound (again once it is over) at an intensity from 0 to 1, or stops it.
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
