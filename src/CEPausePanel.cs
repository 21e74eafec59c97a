using UnityEngine;

/// <summary>
/// The pause panel of the race screen: the pause stops time and the race's inputs and sounds, and
/// brings the panel in; from there the race resumes, or the player quits to the home menu.
/// </summary>
public class CEPausePanel : Singleton<CEPausePanel>
{
  #region variables

  /// <summary>
  /// The panel, under the scene's panel manager; its object is inactive while it is not shown, so
  /// this script lives on an object that stays active.
  /// </summary>
  [SerializeField]
  private UIPanelBase m_panel = null;

  /// <summary>
  /// Goes on with the race.
  /// </summary>
  [SerializeField]
  private UIButton m_resumeButton = null;

  /// <summary>
  /// Leaves the race for the home menu.
  /// </summary>
  [SerializeField]
  private UIButton m_quitButton = null;

  /// <summary>
  /// Whether the race is paused.
  /// </summary>
  private bool m_isPaused;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
    m_resumeButton.SetValueChangedDelegate(OnResumeClick);
    m_quitButton.SetValueChangedDelegate(OnQuitClick);
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_panel = null;
    m_resumeButton = null;
    m_quitButton = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Called when the pause button is pressed (or the back key held): pauses the race, once.
  /// </summary>
  public void OnPauseButtonClick()
  {
    if (m_isPaused)
    {
      return;
    }

    m_isPaused = true;
    Time.timeScale = 0.0f;
    Singleton<InputsManager>.Instance.Disable();
    CEAmbientSound.StopAmbientSounds();
    UIPanelManager.instance.BringIn(m_panel, UIPanelManager.MENU_DIRECTION.Forwards);
  }

  #endregion

  #region private methods

  /// <summary>
  /// Dismisses the panel and lets time, inputs and sounds go on.
  /// </summary>
  void OnResumeClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    UIPanelManager.instance.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
    Time.timeScale = 1.0f;
    Singleton<InputsManager>.Instance.Enable();
    CEAmbientSound.ResumeAmbientSounds();
    m_isPaused = false;
  }

  /// <summary>
  /// Ends the track and loads the home menu, in time that runs again.
  /// </summary>
  void OnQuitClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Time.timeScale = 1.0f;
    CEAmbientSound.OnTrackEnd();
    Singleton<CESceneManager>.Instance.LoadHomeScene(CEMenuManager.Panels.HOME);
  }

  #endregion
}
