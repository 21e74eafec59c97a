using UnityEngine;

/// <summary>
/// Plays the click sounds of the menus.
/// </summary>
public class CEClickSoundManager : Singleton<CEClickSoundManager>
{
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
    throw new System.NotImplementedException("step 2");
  }

  #endregion
}
