using UnityEngine;

/// <summary>
/// The home menu panel.
/// </summary>
public class CEHomePanel : Singleton<CEHomePanel>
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
  public void OnHidePanel()
  {
    throw new System.NotImplementedException("step 2");
  }

  #endregion
}
