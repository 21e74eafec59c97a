using UnityEngine;

/// <summary>
/// The pause panel of the race screen.
/// </summary>
public class CEPausePanel : Singleton<CEPausePanel>
{
  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Called when the pause button is pressed.
  /// </summary>
  public void OnPauseButtonClick()
  {
    throw new System.NotImplementedException("step 5");
  }

  #endregion
}
