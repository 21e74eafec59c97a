/*
 * Coordinates the menu scene. DisplayPanel is the single path for switching panels. It drops
 * requests that arrive less than half a second after the last accepted one, activates the target
 * panel and calls its OnDisplay, then hides the previous panel and slides the new one in through
 * the UIPanelManager. m_lastPanelDisplayed records the current panel; Back, IsPanelTransitionning
 * and HidePanel all read it. The rate popup overlays the current panel without replacing that
 * record, and HideRatePopup brings the recorded panel back. A startup coroutine opens the panel
 * requested by CESceneManager and may later offer the rate popup.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Main class for the menu scene. It transit between the different menu panel according to the user actions
/// </summary>
public class CEMenuManager : Singleton<CEMenuManager>
{
    #region Consts
    /// <summary>
    /// Also used by CELevelButton for the number text of locked levels.
    /// </summary>
    public static readonly Color C_GREY = new Color(0.35f, 0.35f, 0.35f, 1.0f);

    public const int C_MIN_DAYS_BETWEEN_RATINGS = 3;

    /// <summary>
    /// Time in seconds; DisplayPanel ignores any request made sooner than this after the previous
    /// accepted one.
    /// </summary>
    public const float C_MIN_TIME_BETWEEN_PANELS_REQUESTS = 0.5f; // Fix repeated click spamming bug.

    #endregion

    #region Editor references
    [SerializeField]
    UIPanelManager m_panelManager = null;

    // References to the different panel
    [SerializeField]
    UIPanelBase m_homePanel = null;
    [SerializeField]
    UIPanelBase m_levelSelectionPanel = null;
    [SerializeField]
    UIPanelBase m_optionsPanel = null;
    [SerializeField]
    UIPanelBase m_garagePanel = null;
    [SerializeField]
    UIPanelBase m_loadingPanel = null;

    [SerializeField]
    SpriteText m_moneyText = null;
    [SerializeField]
    UIButton m_buyItemButton = null;

    [SerializeField]
    CERotatingButton m_loadingWheel = null;


    /// <summary>
    /// Instantiated from m_ratePopupPanelResourceName on the first RATE_GAME request and reused
    /// after that.
    /// </summary>
    GameObject m_rateGamePopup = null;
    public String m_ratePopupPanelResourceName;


    /// <summary>
    /// Use or not the UIButton overlay for the options panel
    /// </summary>
    public bool m_isOptionPopup = true;
    #endregion Editor references

    #region Enums
    /// <summary>
    /// The integer values are what BringIn and BringInImmediate receive, so reordering members
    /// changes which panel those calls address.
    /// </summary>
    public enum Panels
    {
        NONE = -1,
        HOME,
        LEVEL_SELECTION,
        OPTIONS,
        STATIC, // Should not be used
        GARAGE,
        LOADING,
        RATE_GAME,
    }
    #endregion

    #region Private data
    /// <summary>
    /// NONE until the first DisplayPanel. HidePanel dismisses nothing for NONE, and Back ignores
    /// it.
    /// </summary>
    Panels m_lastPanelDisplayed = Panels.NONE;

    /// <summary>
    /// The negative start lets the first request through even at Time.time 0: 0 - (-0.5) = 0.5,
    /// which is not below 0.5.
    /// </summary>
    float m_lastPanelRequestTime = -C_MIN_TIME_BETWEEN_PANELS_REQUESTS;
    #endregion Private members

    #region FlashReadyMonoBehaviour

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="FlashReadyMonoBehaviour"/>
    public override void InitializeComponent()
    {
        m_lastPanelDisplayed = Panels.NONE;

        StartCoroutine(DelayedStart());

        if (CEOptionsManager.IsSoundMute())
        {
            AudioListener.volume = 0;
        }
    }

    IEnumerator DelayedStart()
    {
        // Leave 1 frame to everything to Awake
        yield return null;
        

        // Runs one frame after start, so the target panel's singleton has had its frame to Awake
        // before OnDisplay is called.
        DisplayPanel(Singleton<CESceneManager>.Instance.m_panelToDisplay);

        RefreshMoneyText();
        RefreshTurboText();

        m_buyItemButton.SetValueChangedDelegate(OnBuyItemClick);

        AudioSource musicSource = audio;
        if (musicSource != null)
        {
            musicSource.Play();
        }

        // Waits one second, then polls every frame until the panel transition ends. The coroutine
        // stops without offering a rating if the loading panel was shown in the meantime.
        yield return new WaitForSeconds(1);
        while (IsPanelTransitionning())
        {
            // If we go to the game in the meantime stop coroutine
            if (m_lastPanelDisplayed == Panels.LOADING)
            {
                yield break;
            }
            yield return null;
        }

        if (m_lastPanelDisplayed != Panels.LOADING)
        {
            TryDisplayRatePopup();
        }
    }

    void TryDisplayRatePopup()
    {
        // The popup is offered only once the fourth level or later is the last unlocked one. The
        // first eligible visit only records today's date. Later visits show the popup and reset
        // the date once at least 3 whole days have passed; for example, a date 3 days back gives
        // Days 3, so the popup shows.
        if (CEGameRatingManager.CanDisplayRateGamePanel())
        {
            if (CEGameManager.GetLastUnlockedLevel() <= 2) // No rating before the third level is unlocked.
            {
                return;
            }

            String prevDateRating = CEGameRatingManager.GetLastRateGameDate();
            if (!String.IsNullOrEmpty(prevDateRating))
            {
                // DateTime.Parse and ToShortDateString both use the current culture, which is how
                // the stored date is written and read back.
                DateTime previousRating = DateTime.Parse(prevDateRating);
                if ((DateTime.Now.Subtract(previousRating).Days >= C_MIN_DAYS_BETWEEN_RATINGS))
                {
                    DisplayPanel(Panels.RATE_GAME);
                    CEGameRatingManager.SetLastRateGameDate(DateTime.Now.ToShortDateString());
                }
            }
            else
            {
                CEGameRatingManager.SetLastRateGameDate(DateTime.Now.ToShortDateString());
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="MonoBehaviour"/>
    void OnDestroy()
    {
        m_panelManager = null;
        m_homePanel = null;
        m_levelSelectionPanel = null;
        m_optionsPanel = null;
        m_garagePanel = null;
        m_moneyText = null;
        m_buyItemButton = null;
        m_loadingWheel = null;
        m_loadingPanel = null;
        m_rateGamePopup = null;
    }

    //////////////////////////////////////////////////////////////////////////////
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }
    /// <summary>
    /// Routes the Escape key to the current panel's own back handler, and quits from HOME. LOADING
    /// and NONE do nothing, and RATE_GAME is never stored as the current panel.
    /// </summary>
    public void Back()
    {
        // Do not use DislayPanel(prev) singe Home panel need to exit the game and repair rollback
        switch (m_lastPanelDisplayed)
        {
            case Panels.GARAGE:
                Singleton<CEGaragePanel>.Instance.OnBackClick(null);
                break;
            case Panels.HOME:
                Application.Quit();
                break;
            case Panels.LEVEL_SELECTION:
                Singleton<CELevelSelectionPanel>.Instance.OnBackButtonClick(null);
                break;
            case Panels.OPTIONS:
                Singleton<CEOptionsPanel>.Instance.OnBackButtonClick(null);
                break;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Refresh the money string in the U.
    /// </summary>
    public void RefreshMoneyText()
    {
        float money = CEGameManager.GetMoney();
        // Amounts of a million or more are shown in millions, fixed-point; for example 2500000
        // becomes "2.50 M" under a culture with two decimals.
        if (money < 1000000)
        {
            m_moneyText.Text = money.ToString();
        }
        else
        {
            m_moneyText.Text = (money / 1000000).ToString("F") + " M";
        }
    }

    public void RefreshTurboText()
    {
        if (m_buyItemButton != null)
        {
            // Shows the turbo count out of the maximum, for example "3/5" when the maximum is 5.
            m_buyItemButton.Text = CEGameManager.GetTurboCnt().ToString() + "/" + CEGameManager.C_MAX_TURBO_COUNT;
        }
    }

    /// <summary>
    /// Display one of the menu panels and hide the previous
    /// </summary>
    /// <param name="panelType">Panel to display</param>
    public void DisplayPanel(Panels panelType)
    {
        // This check applies to every panel type, including LOADING and RATE_GAME. A dropped
        // request is not queued.
        if (Time.time - m_lastPanelRequestTime < C_MIN_TIME_BETWEEN_PANELS_REQUESTS)
        {
            return;
        }
        m_lastPanelRequestTime = Time.time;

        switch (panelType)
        {
            case Panels.HOME:
                m_homePanel.gameObject.SetActive(true);
                Singleton<CEHomePanel>.Instance.OnDisplay();
                Singleton<CEAdsManager>.Instance.HideBanner(false);
                break;

            case Panels.LEVEL_SELECTION:
                m_levelSelectionPanel.gameObject.SetActive(true);
                Singleton<CELevelSelectionPanel>.Instance.OnDisplay();
                Singleton<CEAdsManager>.Instance.HideBanner(true);
                break;

            case Panels.OPTIONS:
                m_optionsPanel.gameObject.SetActive(true);
                Singleton<CEOptionsPanel>.Instance.OnDisplay();
                Singleton<CEAdsManager>.Instance.HideBanner(true);
                break;

            case Panels.GARAGE:
                m_garagePanel.gameObject.SetActive(true);
                Singleton<CEGaragePanel>.Instance.OnDisplay();
                Singleton<CEAdsManager>.Instance.HideBanner(true);
                break;
                
            // The loading panel's x position is moved to 0 and the method returns early. The
            // previous panel is neither hidden nor dismissed, but LOADING becomes current, which
            // stops DelayedStart.
            case Panels.LOADING:
                m_loadingPanel.gameObject.SetActive(true);
                Transform loadingPanel = m_loadingPanel.transform;
                loadingPanel.position = loadingPanel.position - Vector3.right * loadingPanel.position.x; 
                m_loadingWheel.Hide(false);
                m_lastPanelDisplayed = panelType;
                return; // do not hide anything or bring the panel 

            case Panels.RATE_GAME:
                // Each display calls the rating manager's OnDisplay and adds the popup to the
                // panel manager again.
                if (m_rateGamePopup == null) // first load of the prefab.
                {
                    GameObject ratePrefab = Resources.Load(m_ratePopupPanelResourceName, typeof(GameObject)) as GameObject;
                    m_rateGamePopup = Instantiate(ratePrefab) as GameObject;
                }
                Singleton<CEGameRatingManager>.Instance.OnDisplay();
                m_panelManager.AddChild(m_rateGamePopup);
                break;
        }

        // Runs after the new panel's OnDisplay, with the old m_lastPanelDisplayed still in place.
        HidePanel(m_lastPanelDisplayed, panelType);

        // Going from options back to home reverses the slide when options is used as a popup.
        // Every other change slides forwards.
        if (m_lastPanelDisplayed == Panels.OPTIONS && panelType == Panels.HOME && m_isOptionPopup)
        {
            m_panelManager.BringIn((int)panelType, UIPanelManager.MENU_DIRECTION.Backwards);
        }
        else
        {
            m_panelManager.BringIn((int)panelType, UIPanelManager.MENU_DIRECTION.Forwards);
        }
        // RATE_GAME is not recorded, so Back and HideRatePopup still act on the panel underneath.
        if (panelType != Panels.RATE_GAME)
        {
            m_lastPanelDisplayed = panelType;
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Check if the current menu panel is in transition
    /// </summary>
    /// <returns>True if the panel is in transition, false otherwise</returns>
    bool IsPanelTransitionning()
    {
        // RATE_GAME, NONE and STATIC report no transition.
        switch (m_lastPanelDisplayed)
        {
            case Panels.HOME:
                return m_homePanel.IsTransitioning;
            case Panels.LEVEL_SELECTION:
                return m_levelSelectionPanel.IsTransitioning;
            case Panels.OPTIONS:
                return m_optionsPanel.IsTransitioning;
            case Panels.GARAGE:
                return m_garagePanel.IsTransitioning;
            case Panels.LOADING:
                return m_loadingPanel.IsTransitioning;
            default:
                return false;
        }
    }

    /// <summary>
    /// Hide a menu panel according to its type
    /// </summary>
    /// <param name="lastPanelType">Type of the panel to hide</param>
    /// <param name="newPanelType">Type of the panel that will replace the hiddent panel</param>
    void HidePanel(Panels lastPanelType, Panels newPanelType)
    {
        // Showing the rate popup dismisses the current panel backwards, whatever it is.
        if (newPanelType == Panels.RATE_GAME)
        {
            m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
            return;
        }

        switch (lastPanelType)
        {
            case Panels.NONE:
                break;

            case Panels.HOME:
                Singleton<CEHomePanel>.Instance.OnHidePanel();
                // Home to options as a popup dismisses backwards, matching the backwards BringIn
                // used when returning from options.
                if (newPanelType == Panels.OPTIONS && m_isOptionPopup)
                {
                    m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
                }
                else
                {
                    m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
                }
                break;

            case Panels.LEVEL_SELECTION:
                m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
                break;

            case Panels.OPTIONS:
                m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
                Singleton<CEOptionsPanel>.Instance.OnHide();
                break;

            case Panels.GARAGE:
                m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
                Singleton<CEGaragePanel>.Instance.OnHide();
                break;
        }
    }

    /// <summary>
    /// Method called when the garage item button is clicked. It can send the user to the garage panel
    /// </summary>
    /// <param name="uiObject">null</param>
    void OnBuyItemClick(IUIObject uiObject)
    {
        // Below the turbo maximum, the click opens the garage on item 0, or jumps straight to it
        // if the garage is already open. At the maximum it only plays the sound with false.
        if (CEGameManager.GetTurboCnt() < CEGameManager.C_MAX_TURBO_COUNT)
        {
            Singleton<CEClickSoundManager>.Instance.PlaySound(true);
            if (m_lastPanelDisplayed != Panels.GARAGE)
            {
                Singleton<CEGaragePanel>.Instance.PrepareToDisplayItem(0);
                DisplayPanel(Panels.GARAGE);
            }
            else
            {
                Singleton<CEGaragePanel>.Instance.DisplayItemImmediatly(0);
            }
        }
        else
        {
            Singleton<CEClickSoundManager>.Instance.PlaySound(false);
        }
        
    }



    /// <summary>
    /// Dismisses the popup, calls the rating manager's OnHide and brings back the panel recorded
    /// before the popup, without the half-second throttle.
    /// </summary>
    public void HideRatePopup()
    {
        m_panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
        Singleton<CEGameRatingManager>.Instance.OnHide();
        m_panelManager.BringInImmediate((int)m_lastPanelDisplayed);
    }
    #endregion

}
