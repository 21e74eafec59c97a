using UnityEngine;

/// <summary>
/// The options menu panel: one toggle button per option of CEOptionsManager, each change saved at
/// once.
/// </summary>
public class CEOptionsPanel : Singleton<CEOptionsPanel>
{
  #region consts

  /// <summary>
  /// Toggle state of the sound and vibrations buttons when the option is on; 1 is off.
  /// </summary>
  public const int C_ON_STATE = 0;

  /// <summary>
  /// Toggle state of the sound and vibrations buttons when the option is off.
  /// </summary>
  public const int C_OFF_STATE = 1;

  #endregion

  #region variables

  /// <summary>
  /// Leads back to the home panel.
  /// </summary>
  [SerializeField]
  private UIButton m_backButton = null;

  /// <summary>
  /// Its state is the input type (see CEOptionsManager.GetInputType).
  /// </summary>
  [SerializeField]
  private UIStateToggleBtn m_inputTypeButton = null;

  /// <summary>
  /// Sound on (C_ON_STATE) or off (C_OFF_STATE).
  /// </summary>
  [SerializeField]
  private UIStateToggleBtn m_soundButton = null;

  /// <summary>
  /// Vibrations on (C_ON_STATE) or off (C_OFF_STATE).
  /// </summary>
  [SerializeField]
  private UIStateToggleBtn m_vibrationsButton = null;

  /// <summary>
  /// Its state is the difficulty: 0 easy, 1 medium, 2 hard.
  /// </summary>
  [SerializeField]
  private UIStateToggleBtn m_difficultyButton = null;

  /// <summary>
  /// Its state is the index of the tilt sensitivity in m_gyroSensibilities.
  /// </summary>
  [SerializeField]
  private UIStateToggleBtn m_gyroSensibilityButton = null;

  /// <summary>
  /// The tilt sensitivities offered, one per state of m_gyroSensibilityButton.
  /// </summary>
  [SerializeField]
  private float[] m_gyroSensibilities = new float[] { 0.5f, 1.0f, 1.5f, 2.0f };

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_backButton = null;
    m_inputTypeButton = null;
    m_soundButton = null;
    m_vibrationsButton = null;
    m_difficultyButton = null;
    m_gyroSensibilityButton = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Called by CEMenuManager when the panel is shown: the buttons show the saved options.
  /// </summary>
  public void OnDisplay()
  {
    m_inputTypeButton.SetToggleState(CEOptionsManager.GetInputType());
    m_soundButton.SetToggleState(CEOptionsManager.IsSoundMute() ? C_OFF_STATE : C_ON_STATE);
    m_vibrationsButton.SetToggleState(CEOptionsManager.IsUsingVibrations() ? C_ON_STATE : C_OFF_STATE);
    m_difficultyButton.SetToggleState(CEOptionsManager.GetDifficulty());
    m_gyroSensibilityButton.SetToggleState(GetGyroSensibilityIdx(Singleton<CEOptionsManager>.Instance.GetGyroSensibility()));

    m_backButton.SetValueChangedDelegate(OnBackButtonClick);
    m_inputTypeButton.SetValueChangedDelegate(OnInputTypeClick);
    m_soundButton.SetValueChangedDelegate(OnSoundClick);
    m_vibrationsButton.SetValueChangedDelegate(OnVibrationsClick);
    m_difficultyButton.SetValueChangedDelegate(OnDifficultyClick);
    m_gyroSensibilityButton.SetValueChangedDelegate(OnGyroSensibilityClick);
  }

  /// <summary>
  /// Called by CEMenuManager when the panel is hidden: its buttons stop answering.
  /// </summary>
  public void OnHide()
  {
    m_backButton.SetValueChangedDelegate(null);
    m_inputTypeButton.SetValueChangedDelegate(null);
    m_soundButton.SetValueChangedDelegate(null);
    m_vibrationsButton.SetValueChangedDelegate(null);
    m_difficultyButton.SetValueChangedDelegate(null);
    m_gyroSensibilityButton.SetValueChangedDelegate(null);
  }

  /// <summary>
  /// Leaves the options for the home panel; uiObject is the button pressed, or null.
  /// </summary>
  public void OnBackButtonClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Singleton<CEMenuManager>.Instance.DisplayPanel(CEMenuManager.Panels.HOME);
  }

  #endregion

  #region private methods

  /// <summary>
  /// The index of the offered sensitivity nearest to that one.
  /// </summary>
  int GetGyroSensibilityIdx(float sensibility)
  {
    int nearestIdx = 0;
    for (int i = 1; i < m_gyroSensibilities.Length; i++)
    {
      if (Mathf.Abs(m_gyroSensibilities[i] - sensibility) < Mathf.Abs(m_gyroSensibilities[nearestIdx] - sensibility))
      {
        nearestIdx = i;
      }
    }
    return nearestIdx;
  }

  /// <summary>
  /// The button has moved to the next input type.
  /// </summary>
  void OnInputTypeClick(IUIObject uiObject)
  {
    CEOptionsManager.SetInputType(m_inputTypeButton.StateNum);
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
  }

  /// <summary>
  /// The button has turned the sound on or off; the click is heard only with the sound on.
  /// </summary>
  void OnSoundClick(IUIObject uiObject)
  {
    CEOptionsManager.SetSoundMute(m_soundButton.StateNum == C_OFF_STATE);
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
  }

  /// <summary>
  /// The button has turned the vibrations on or off.
  /// </summary>
  void OnVibrationsClick(IUIObject uiObject)
  {
    CEOptionsManager.SetUsingVibrations(m_vibrationsButton.StateNum == C_ON_STATE);
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
  }

  /// <summary>
  /// The button has moved to the next difficulty.
  /// </summary>
  void OnDifficultyClick(IUIObject uiObject)
  {
    CEOptionsManager.SetDifficulty(m_difficultyButton.StateNum);
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
  }

  /// <summary>
  /// The button has moved to the next tilt sensitivity.
  /// </summary>
  void OnGyroSensibilityClick(IUIObject uiObject)
  {
    Singleton<CEOptionsManager>.Instance.SetGyroSensibility(m_gyroSensibilities[m_gyroSensibilityButton.StateNum]);
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
  }

  #endregion
}
