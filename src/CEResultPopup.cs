using UnityEngine;

/// <summary>
/// The popup shown after a race: result lines revealed one by one, the player's money in its top
/// bar, then the buttons to go on: the next level (or the race again after a loss, or the end of
/// the game after the last level), the race again, the level selection, the home menu or the
/// garage. An interstitial asked for when the popup is shown comes before the next scene.
/// </summary>
public class CEResultPopup : MonoBehaviour
{
  #region serialized data

  /// <summary>
  /// Seconds between two result lines.
  /// </summary>
  public float m_timeBetweenLines;

  /// <summary>
  /// The result lines by index, each with a CEResultLineText or a CEResultLinePosition.
  /// </summary>
  [SerializeField]
  private GameObject[] m_resultLines = null;

  /// <summary>
  /// The top bar's money text.
  /// </summary>
  [SerializeField]
  private SpriteText m_moneyText = null;

  /// <summary>
  /// Goes to the next level, or retries after a loss, or ends the game after the last level.
  /// </summary>
  [SerializeField]
  private UIButton m_nextButton = null;

  /// <summary>
  /// Retries the level after a won race.
  /// </summary>
  [SerializeField]
  private UIButton m_tryAgainButton = null;

  /// <summary>
  /// Goes to the level selection after a won race.
  /// </summary>
  [SerializeField]
  private UIButton m_levelsButton = null;

  /// <summary>
  /// Goes to the level selection after a lost race.
  /// </summary>
  [SerializeField]
  private UIButton m_levelsLostButton = null;

  /// <summary>
  /// Goes to the home menu.
  /// </summary>
  [SerializeField]
  private UIButton m_quitButton = null;

  /// <summary>
  /// Goes to the garage.
  /// </summary>
  [SerializeField]
  private UIButton m_shopButton = null;

  /// <summary>
  /// Plays the objectives' sounds.
  /// </summary>
  [SerializeField]
  private AudioSource m_audioSource = null;

  /// <summary>
  /// The sounds of the reached objectives, by their PlayLevelCompletionSound index less one.
  /// </summary>
  [SerializeField]
  private AudioClip[] m_levelCompletionSounds = null;

  #endregion

  #region variables

  /// <summary>
  /// Whether the race shown was won.
  /// </summary>
  private bool m_isSuccess;

  /// <summary>
  /// What the button pressed does once the interstitial is over.
  /// </summary>
  private CEAdsManager.OnInterstitialEnd m_nextStep;

  #endregion

  #region MonoBehaviour

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_resultLines = null;
    m_moneyText = null;
    m_nextButton = null;
    m_tryAgainButton = null;
    m_levelsButton = null;
    m_levelsLostButton = null;
    m_quitButton = null;
    m_shopButton = null;
    m_audioSource = null;
    m_levelCompletionSounds = null;
    m_nextStep = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Empties the lines, shown empty or hidden until filled, and hides the buttons before the popup
  /// is shown.
  /// </summary>
  public void ClearBeforeDisplay(bool display)
  {
    foreach (GameObject line in m_resultLines)
    {
      CEResultLineText textLine = line.GetComponent<CEResultLineText>();
      if (textLine != null)
      {
        textLine.Clear();
      }
      else
      {
        line.GetComponent<CEResultLinePosition>().Clear();
      }
      line.SetActive(display);
    }

    UIButton[] buttons = { m_nextButton, m_tryAgainButton, m_levelsButton, m_levelsLostButton, m_quitButton, m_shopButton };
    foreach (UIButton button in buttons)
    {
      button.SetValueChangedDelegate(null);
      button.Hide(true);
    }
  }

  /// <summary>
  /// Shows the popup for a won or a lost race, with the player's money, and asks for an
  /// interstitial (past the levels without ads) to show before the next scene.
  /// </summary>
  public void Display(bool success)
  {
    m_isSuccess = success;
    RefreshTopBar();
    Singleton<CEAdsManager>.Instance.RequestInterstitial(true);
  }

  /// <summary>
  /// Fills the text line of that index.
  /// </summary>
  public void InitResultLine(int lineIdx, CEResultLineText.InitParams initParams)
  {
    m_resultLines[lineIdx].GetComponent<CEResultLineText>().Init(initParams);
  }

  /// <summary>
  /// Fills the objective line of that index.
  /// </summary>
  public void InitResultLine(int lineIdx, CEResultLinePosition.InitParams initParams)
  {
    m_resultLines[lineIdx].GetComponent<CEResultLinePosition>().Init(initParams);
  }

  /// <summary>
  /// Fills the text line of that index with a single text.
  /// </summary>
  public void InitResultLine(int lineIdx, string text)
  {
    InitResultLine(lineIdx, new CEResultLineText.InitParams(text, string.Empty));
  }

  /// <summary>
  /// Plays the sound of a reached objective, 3 for the first one down to 1 for the last.
  /// </summary>
  public void PlayLevelCompletionSound(int objectiveIdx)
  {
    m_audioSource.clip = m_levelCompletionSounds[objectiveIdx - 1];
    m_audioSource.Play();
  }

  /// <summary>
  /// Shows the player's money again after a gain.
  /// </summary>
  public void RefreshTopBar()
  {
    m_moneyText.Text = CEGameManager.GetMoney().ToString();
  }

  /// <summary>
  /// Shows the button to the next level (or to retry) with that label.
  /// </summary>
  public void DisplayNextButton(string label)
  {
    DisplayButton(m_nextButton, label, OnNextClick);
  }

  /// <summary>
  /// Shows the button to retry the level with that label.
  /// </summary>
  public void DisplayTryAgainButton(string label)
  {
    DisplayButton(m_tryAgainButton, label, OnTryAgainClick);
  }

  /// <summary>
  /// Shows the button to the level selection after a won race with that label.
  /// </summary>
  public void DisplayLevelsButtons(string label)
  {
    DisplayButton(m_levelsButton, label, OnLevelsClick);
  }

  /// <summary>
  /// Shows the button to the level selection after a lost race with that label.
  /// </summary>
  public void DisplayLevelsLostButtons(string label)
  {
    DisplayButton(m_levelsLostButton, label, OnLevelsClick);
  }

  /// <summary>
  /// Shows the button to the home menu with that label.
  /// </summary>
  public void DisplayQuitButton(string label)
  {
    DisplayButton(m_quitButton, label, OnQuitClick);
  }

  /// <summary>
  /// Shows the button to the garage with that label.
  /// </summary>
  public void DisplayShopButton(string label)
  {
    DisplayButton(m_shopButton, label, OnShopClick);
  }

  #endregion

  #region private methods

  /// <summary>
  /// Shows the button with that label, answering with that handler.
  /// </summary>
  private void DisplayButton(UIButton button, string label, EZValueChangedDelegate onClick)
  {
    button.Text = label;
    button.Hide(false);
    button.SetValueChangedDelegate(onClick);
  }

  /// <summary>
  /// After a won race, the next level, or the end of the game after the last one; after a lost
  /// race, the same level again.
  /// </summary>
  private void OnNextClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    if (!m_isSuccess)
    {
      GoOn(LoadSameLevel);
    }
    else if (Singleton<CESceneManager>.Instance.IsLastLevel())
    {
      CEGameManager.SetGameFinished();
      Singleton<CEIGameSpecificInfo>.Instance.OnGameEnd();
    }
    else
    {
      GoOn(LoadNextLevel);
    }
  }

  private void OnTryAgainClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    GoOn(LoadSameLevel);
  }

  private void OnLevelsClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    GoOn(LoadLevelSelection);
  }

  private void OnQuitClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    GoOn(LoadHome);
  }

  private void OnShopClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    GoOn(LoadGarage);
  }

  /// <summary>
  /// Shows the interstitial when one is ready and takes that step once it is over; otherwise
  /// counts one that could not be shown (past the levels without ads) and takes the step at once.
  /// </summary>
  private void GoOn(CEAdsManager.OnInterstitialEnd nextStep)
  {
    CEAdsManager adsManager = Singleton<CEAdsManager>.Instance;
    if (adsManager.IsInterstitialReady())
    {
      m_nextStep = nextStep;
      adsManager.SetOnInterstialEndDelegate(OnInterstitialEnd);
      adsManager.DisplayInterstitial();
      return;
    }

    if (Singleton<CESceneManager>.Instance.GetTrackIdx() > CEAdsManager.C_MAX_LEVEL_WITHOUT_ADS)
    {
      CEAdsManager.AddUnavailableInterstitial();
    }
    nextStep();
  }

  /// <summary>
  /// The interstitial is over: the step chosen is taken, once.
  /// </summary>
  private void OnInterstitialEnd()
  {
    Singleton<CEAdsManager>.Instance.SetOnInterstialEndDelegate(null);
    m_nextStep();
  }

  private void LoadNextLevel()
  {
    Singleton<CESceneManager>.Instance.LoadTrackScene(Singleton<CESceneManager>.Instance.GetTrackIdx() + 1);
  }

  private void LoadSameLevel()
  {
    Singleton<CESceneManager>.Instance.LoadTrackScene(Singleton<CESceneManager>.Instance.GetTrackIdx());
  }

  private void LoadLevelSelection()
  {
    Singleton<CESceneManager>.Instance.LoadHomeScene(CEMenuManager.Panels.LEVEL_SELECTION);
  }

  private void LoadHome()
  {
    Singleton<CESceneManager>.Instance.LoadHomeScene(CEMenuManager.Panels.HOME);
  }

  private void LoadGarage()
  {
    Singleton<CESceneManager>.Instance.LoadHomeScene(CEMenuManager.Panels.GARAGE);
  }

  #endregion
}
