using UnityEngine;

/// <summary>
/// Plays the game's interface and pickup sounds by index.
/// </summary>
public class CESoundManager : Singleton<CESoundManager>
{
  #region enums

  /// <summary>
  /// The sounds by name; each value is the sound's index.
  /// </summary>
  public enum Sounds
  {
    moneyGain,
    uiOpenPanel
  }

  /// <summary>
  /// Other names of the same sounds: money of an objective and total money.
  /// </summary>
  public enum eSound
  {
    MONEYGAINOBJAMOUNT = (int)Sounds.moneyGain,
    MONEYGAINTOTALAMOUNT = (int)Sounds.uiOpenPanel
  }

  #endregion

  #region serialized data

  /// <summary>
  /// The source the sounds play through.
  /// </summary>
  [SerializeField]
  private AudioSource m_audioSource = null;

  /// <summary>
  /// The sounds, in the order of Sounds.
  /// </summary>
  [SerializeField]
  private AudioClip[] m_sounds = null;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_audioSource = null;
    m_sounds = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Plays the sound of that index.
  /// </summary>
  public void PlaySound(int soundIdx)
  {
    m_audioSource.clip = m_sounds[soundIdx];
    m_audioSource.Play();
  }

  /// <summary>
  /// Plays that sound.
  /// </summary>
  public void PlaySound(Sounds sound)
  {
    PlaySound((int)sound);
  }

  /// <summary>
  /// Plays that sound.
  /// </summary>
  public void PlaySound(eSound sound)
  {
    PlaySound((int)sound);
  }

  #endregion
}
