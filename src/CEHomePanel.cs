using UnityEngine;

/// <summary>
/// The home menu panel: its buttons lead to the level selection, the options and the garage.
/// </summary>
public class CEHomePanel : Singleton<CEHomePanel>
{
  #region variables

  /// <summary>
  /// Leads to the level selection.
  /// </summary>
  [SerializeField]
  private UIButton m_playButton = null;

  /// <summary>
  /// Leads to the options.
  /// </summary>
  [SerializeField]
  private UIButton m_optionsButton = null;

  /// <summary>
  /// Leads to the garage.
  /// </summary>
  [SerializeField]
  private UIButton m_garageButton = null;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_playButton = null;
    m_optionsButton = null;
    m_garageButton = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Called by CEMenuManager when the panel is shown: its buttons answer from now on, and its promo
  /// carousel shows.
  /// </summary>
  public void OnDisplay()
  {
    m_playButton.SetValueChangedDelegate(OnPlayClick);
    m_optionsButton.SetValueChangedDelegate(OnOptionsClick);
    m_garageButton.SetValueChangedDelegate(OnGarageClick);

    Singleton<CEAutopromoCarousel>.Instance.DisplayAutopromo();
  }

  /// <summary>
  /// Called by CEMenuManager when the panel is hidden: its buttons stop answering, also while a
  /// popup covers the panel, and its promo carousel hides.
  /// </summary>
  public void OnHidePanel()
  {
    m_playButton.SetValueChangedDelegate(null);
    m_optionsButton.SetValueChangedDelegate(null);
    m_garageButton.SetValueChangedDelegate(null);

    Singleton<CEAutopromoCarousel>.Instance.OnPanelHidden();
  }

  #endregion

  #region private methods

  /// <summary>
  /// Shows the level selection.
  /// </summary>
  void OnPlayClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Singleton<CEMenuManager>.Instance.DisplayPanel(CEMenuManager.Panels.LEVEL_SELECTION);
  }

  /// <summary>
  /// Shows the options.
  /// </summary>
  void OnOptionsClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Singleton<CEMenuManager>.Instance.DisplayPanel(CEMenuManager.Panels.OPTIONS);
  }

  /// <summary>
  /// Shows the garage.
  /// </summary>
  void OnGarageClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Singleton<CEMenuManager>.Instance.DisplayPanel(CEMenuManager.Panels.GARAGE);
  }

  #endregion
}
