using UnityEngine;

/// <summary>
/// The options menu panel.
/// </summary>
public class CEOptionsPanel : Singleton<CEOptionsPanel>
{
  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Called by CEMenuManager when the panel is shown.
  /// </summary>
  public void OnDisplay()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Called by CEMenuManager when the panel is hidden.
  /// </summary>
  public void OnHide()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Leaves the options for the home panel; uiObject is the button pressed, or null.
  /// </summary>
  public void OnBackButtonClick(IUIObject uiObject)
  {
    throw new System.NotImplementedException("step 2");
  }

  #endregion
}
