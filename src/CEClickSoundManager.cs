using UnityEngine;

/// <summary>
/// Plays the click sounds of the menus.
/// </summary>
public class CEClickSoundManager : Singleton<CEClickSoundManager>
{
  #region variables

  /// <summary>
  /// The source on this object the clicks play through.
  /// </summary>
  [SerializeField]
  private AudioSource m_audioSource = null;

  /// <summary>
  /// Sound of an accepted click.
  /// </summary>
  [SerializeField]
  private AudioClip m_validClickSound = null;

  /// <summary>
  /// Sound of a refused click (a locked level, a hidden arrow...).
  /// </summary>
  [SerializeField]
  private AudioClip m_refusedClickSound = null;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Plays the sound of an accepted click, or of a refused one.
  /// </summary>
  public void PlaySound(bool isValidClick)
  {
    m_audioSource.clip = isValidClick ? m_validClickSound : m_refusedClickSound;
    m_audioSource.Play();
  }

  #endregion
}
