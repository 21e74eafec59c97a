using UnityEngine;

/// <summary>
/// The screen shown once the last level is won: its message, for the normal game or for the
/// game-plus mode, and the button back to the level selection.
/// </summary>
public class CEEndGameScreen : Singleton<CEEndGameScreen>
{
  #region serialized data

  /// <summary>
  /// Shows the message.
  /// </summary>
  [SerializeField]
  private SpriteText m_messageText = null;

  /// <summary>
  /// The message after the normal game.
  /// </summary>
  [SerializeField]
  private string m_endGameMessage = string.Empty;

  /// <summary>
  /// The message after the game-plus mode.
  /// </summary>
  [SerializeField]
  private string m_endGamePlusMessage = string.Empty;

  /// <summary>
  /// Goes to the level selection.
  /// </summary>
  [SerializeField]
  private UIButton m_levelsButton = null;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_messageText = null;
    m_levelsButton = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Shows the screen, for the normal game or for the game-plus mode.
  /// </summary>
  public void Display(bool isInGamePlusMode)
  {
    m_messageText.Text = isInGamePlusMode ? m_endGamePlusMessage : m_endGameMessage;
    m_levelsButton.SetValueChangedDelegate(OnLevelsClick);
  }

  #endregion

  #region private methods

  /// <summary>
  /// Loads the home menu on the level selection.
  /// </summary>
  private void OnLevelsClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Singleton<CESceneManager>.Instance.LoadHomeScene(CEMenuManager.Panels.LEVEL_SELECTION);
  }

  #endregion
}
