using UnityEngine;

/// <summary>
/// The screen shown once the last level is won.
/// </summary>
public class CEEndGameScreen : Singleton<CEEndGameScreen>
{
  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Shows the screen, for the normal game or for the game-plus mode.
  /// </summary>
  public void Display(bool isInGamePlusMode)
  {
    throw new System.NotImplementedException("step 6");
  }

  #endregion
}
