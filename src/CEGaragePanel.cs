using UnityEngine;

/// <summary>
/// The garage menu panel, where vehicles and items are bought and chosen.
/// </summary>
public class CEGaragePanel : Singleton<CEGaragePanel>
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
    throw new System.NotImplementedException("step 3");
  }

  /// <summary>
  /// Called by CEMenuManager when the panel is hidden.
  /// </summary>
  public void OnHide()
  {
    throw new System.NotImplementedException("step 3");
  }

  /// <summary>
  /// Leaves the garage; uiObject is the button pressed, or null.
  /// </summary>
  public void OnBackClick(IUIObject uiObject)
  {
    throw new System.NotImplementedException("step 3");
  }

  /// <summary>
  /// Makes the panel open on the item of that index (0 is the turbo) when it is next shown.
  /// </summary>
  public void PrepareToDisplayItem(int itemIdx)
  {
    throw new System.NotImplementedException("step 3");
  }

  /// <summary>
  /// Shows the item of that index (0 is the turbo) at once, the panel being already shown.
  /// </summary>
  public void DisplayItemImmediatly(int itemIdx)
  {
    throw new System.NotImplementedException("step 3");
  }

  #endregion
}
