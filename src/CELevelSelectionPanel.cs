using System;
using UnityEngine;

/// <summary>
/// This class is the user interface for the level selection panel
/// </summary>
public class CELevelSelectionPanel : Singleton<CELevelSelectionPanel>
{
    /// <summary>
    /// Class containing positionning information about the CELevelButtons objects displayed
    /// </summary>
    [Serializable]
    public class LevelButtonsSettings
    {
        /// <summary>
        /// Number of level buttons in one row
        /// </summary>
        public int numberPerRow = 5;

        /// <summary>
        /// Height between two row of buttons
        /// </summary>
        public float heightBetweenRows = 3.0f;

        /// <summary>
        /// Width of the grid formed with the level buttons
        /// </summary>
        public float buttonsGridWidth = 20.0f;

        /// <summary>
        /// Height of the first row of buttons
        /// </summary>
        public float firstRowHeight = 7.0f;

        /// <summary>
        /// Z offset between the par of this script object and the level buttons
        /// </summary>
        public float zOffset = -0.1f;

        /// <summary>
        /// How to align when the last level doesn't completly fill the last level selection row
        /// </summary>
        public AlignType alignLastLevels = AlignType.CENTER;

        /// <summary>
        /// Scale factor passed to every button. Each button applies it only on its first init.
        /// </summary>
        public float m_buttonSizePct = 1;

        /// <summary>
        /// Buttons per page. A negative value makes CreateButtons build one button per level, on
        /// one page. This value divides the page arithmetic, so it must not be zero.
        /// </summary>
        public int m_displayedButtonsCnt = 20;
    }

    /// <summary>
    /// Button in top-left corner used to return to the HomePanel
    /// </summary>
    [SerializeField]
    UIButton m_backButton = null;
    /// <summary>
    /// Button that allows to access the garage
    /// </summary>
    [SerializeField]
    UIButton m_garageButton = null;

    /// <summary>
    /// Button that allows to access the previous set of levels
    /// </summary>
    [SerializeField]
    UIStateToggleBtn m_previousButton = null;

    /// <summary>
    /// Button that allows to access the next set of levels
    /// </summary>
    [SerializeField]
    UIStateToggleBtn m_nextButton = null;

    /// <summary>
    /// Prefab object used to create level selection buttons
    /// </summary>
    [SerializeField]
    GameObject m_levelButton = null;

    /// <summary>
    /// Object containing positionning information about the CELevelButtons objects displayed
    /// </summary>
    [SerializeField]
    LevelButtonsSettings m_levelButtonsSettings = null;

    /// <summary>
    /// UIButton used to display a preview of the world
    /// </summary>
    [SerializeField]
    UIButton m_worldBackgroundButton = null;
    /// <summary>
    /// References of materials containing a preview of each of the game world
    /// </summary>
    [SerializeField]
    string[] m_worldBackgroundsMaterialNames = null;

    /// <summary>
    /// Preview materials indexed by page. Each is loaded on the first visit to its page and then
    /// cached.
    /// </summary>
    Material[] m_worldMaterials = null;

    /// <summary>
    /// Ensures the buttons are instantiated only once.
    /// </summary>
    bool m_areButtonsCreated = false;

    /// <summary>
    /// array containing all the level buttons
    /// </summary>
    CELevelButton[] m_levelButtons = null;

    /// <summary>
    /// Zero-based page. Button i shows level i + 1 + page * buttons per page: with 20 per page,
    /// page 1, button 0 is level 21.
    /// </summary>
    int m_currentPage = 0;

    #region FlashReadyMonoBehaviour

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="FlashReadyMonoBehaviour"/>
    public override void InitializeComponent()
    {
        m_backButton.AddValueChangedDelegate(OnBackButtonClick);

        m_worldMaterials = new Material[m_worldBackgroundsMaterialNames.Length];

        CreateButtons();
    }

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="MonoBehaviour"/>
    void OnDestroy()
    {
        m_backButton = null;
        m_levelButton = null;
        m_levelButtonsSettings = null;
        if (m_levelButtons != null)
        {
            Array.Clear(m_levelButtons, 0, m_levelButtons.Length);
        }
        m_garageButton = null;
        m_previousButton = null;
        m_nextButton = null;
        m_worldBackgroundsMaterialNames = null;
        m_worldBackgroundButton = null;
        if (m_worldMaterials != null)
        {
            Array.Clear(m_worldMaterials, 0, m_worldMaterials.Length);
            m_worldMaterials = null;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Initialize the display of the selection panel with buttons
    /// </summary>
    void CreateButtons()
    {
        if (m_areButtonsCreated)
        {
            return;
        }

        CEGameManager gameManager = Singleton<CEGameManager>.Instance;

        // Returns without setting m_areButtonsCreated, so another call will try again.
        if (gameManager == null)
        {
            return;
        }

        Transform selectionPanel = transform;

        int buttonsCnt = m_levelButtonsSettings.m_displayedButtonsCnt;

        if (buttonsCnt < 0)
        {
            buttonsCnt = gameManager.GetLevelsNumber();
            m_levelButtonsSettings.m_displayedButtonsCnt = buttonsCnt;
        }

        m_levelButtons = new CELevelButton[buttonsCnt];

        // Columns span the grid width edge to edge, so numberPerRow must be at least 2. Width 20
        // with 5 per row puts columns 5 apart, at x -10, -5, 0, 5, 10.
        float intervalBetweenColumns = m_levelButtonsSettings.buttonsGridWidth / (m_levelButtonsSettings.numberPerRow - 1);

        int curNumPerRow = m_levelButtonsSettings.numberPerRow;
        // Stays 0 for every full row. Only a short last row sets it, and it is measured in
        // columns.
        float posOffset = 0;

        // Creating the level selection buttons
        for (int i = 0; i < buttonsCnt; i++)
        {

            // At the start of each row, count the buttons it will hold; only the last row can be
            // short. With 5 per row, 3 left and CENTER, the offset is 1 column, so x is -5, 0, 5.
            if ((i % m_levelButtonsSettings.numberPerRow) == 0)
            {
                curNumPerRow = Mathf.Min(buttonsCnt - i, m_levelButtonsSettings.numberPerRow);
                if (curNumPerRow < m_levelButtonsSettings.numberPerRow)
                {
                    switch (m_levelButtonsSettings.alignLastLevels)
                    {
                        case AlignType.CENTER:
                            posOffset = (m_levelButtonsSettings.numberPerRow - curNumPerRow) * 0.5f;
                            break;
                        case AlignType.LEFT:
                            posOffset = 0;
                            break;
                        case AlignType.RIGHT:
                            posOffset = m_levelButtonsSettings.numberPerRow - curNumPerRow;
                            break;
                    }
                }
            }

            GameObject buttonLevel = Instantiate(m_levelButton) as GameObject;
            Transform buttonTransform = buttonLevel.transform;


            // Parented before positioning, so localPosition is relative to this panel.
            buttonTransform.parent = selectionPanel;

            // Row index is i / numberPerRow using integer division. Each row sits
            // heightBetweenRows below the previous one, starting at firstRowHeight.
            buttonTransform.localPosition = new Vector3(-m_levelButtonsSettings.buttonsGridWidth * 0.5f + (i % m_levelButtonsSettings.numberPerRow + posOffset) * intervalBetweenColumns,
                                                        m_levelButtonsSettings.firstRowHeight - (i / m_levelButtonsSettings.numberPerRow) * m_levelButtonsSettings.heightBetweenRows,
                                                        m_levelButtonsSettings.zOffset);

            CELevelButton buttonLevelScript = buttonLevel.GetComponent<CELevelButton>();

            m_levelButtons[i] = buttonLevelScript;
        }

        m_areButtonsCreated = true;
    }

    /// <summary>
    /// Set the content of the level buttons according to the current page of level selection
    /// </summary>
    void RefreshButtons()
    {
        for (int i = 0; i < m_levelButtons.Length; ++i)
        {
            m_levelButtons[i].InitLevelButton(CEGameManager.GetTrackResults(i + 1 + m_currentPage * m_levelButtonsSettings.m_displayedButtonsCnt),
                                              CEGameManager.GetTrackResultsPlus(i + 1 + m_currentPage * m_levelButtonsSettings.m_displayedButtonsCnt),
                                              m_levelButtonsSettings.m_buttonSizePct);
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Called by the CEMenuManager class when this panel is displayed on screen
    /// </summary>
    public void OnDisplay()
    {
        m_garageButton.SetValueChangedDelegate(OnGarageClick);

        if (!CEGameManager.IsInGamePlusMode())
        {
            // Opens on the page holding the last unlocked level, capped at the last level. With 45
            // levels, 20 per page and level 21 unlocked: min(44, 20) / 20 = page 1.
            m_currentPage = Mathf.Min(Singleton<CEGameManager>.Instance.GetLevelsNumber() - 1, CEGameManager.GetLastUnlockedLevel() - 1) / m_levelButtonsSettings.m_displayedButtonsCnt;
        }
        else
        {
            m_currentPage = Mathf.Min(Singleton<CEGameManager>.Instance.GetLevelsNumber() - 1, CEGameManager.GetLastUnlockedLevelPlus() - 1) / m_levelButtonsSettings.m_displayedButtonsCnt;
        }

        // Navigation state and preview are set before the buttons are refilled for the new page.
        LoadCurrentWorldPreview();
        CheckNavigationButtonState();
        RefreshButtons();
    }

    void CheckNavigationButtonState()
    {
        // Delegates are detached while the toggle states are forced, then reattached below.
        m_previousButton.SetValueChangedDelegate(null);
        m_nextButton.SetValueChangedDelegate(null);

        if (m_currentPage == 0)
        {
            m_previousButton.SetToggleState((int)NavigationButtonState.HIDDEN);
        }
        else
        {
            m_previousButton.SetToggleState((int)NavigationButtonState.DISPLAYED);
        }

        // The last page index is (levels - 1) / buttons per page. With 45 levels and 20 per page
        // that is page 2, which hides the next button.
        if (m_currentPage == ((Singleton<CEGameManager>.Instance.GetLevelsNumber() - 1) / m_levelButtonsSettings.m_displayedButtonsCnt))
        {
            m_nextButton.SetToggleState((int)NavigationButtonState.HIDDEN);
        }
        else
        {
            m_nextButton.SetToggleState((int)NavigationButtonState.DISPLAYED);
        }

        m_previousButton.SetValueChangedDelegate(OnPreviousButtonClick);
        m_nextButton.SetValueChangedDelegate(OnNextButtonClick);
    }

    /// <summary>
    /// Called by the backButton UIButton object. Allows to return to the HomePanel
    /// </summary>
    /// <param name="uiObject">null</param>
    public void OnBackButtonClick(IUIObject uiObject)
    {
        Singleton<CEClickSoundManager>.Instance.PlaySound(true);
        Singleton<CEMenuManager>.Instance.DisplayPanel(CEMenuManager.Panels.HOME);
    }

    /// <summary>
    /// Display previous level page
    /// </summary>
    /// <param name="uiObject">null</param>
    void OnPreviousButtonClick(IUIObject uiObject)
    {
        // A click that leaves the toggle DISPLAYED is treated as a click on the hidden button. The
        // page stays, the refusal sound plays and HIDDEN is restored with the delegate detached.
        if (m_previousButton.StateNum == (int)NavigationButtonState.DISPLAYED)
        {
            m_previousButton.SetValueChangedDelegate(null);
            Singleton<CEClickSoundManager>.Instance.PlaySound(false);
            m_previousButton.SetToggleState((int)NavigationButtonState.HIDDEN);
            m_previousButton.SetValueChangedDelegate(OnPreviousButtonClick);
        }
        else
        {
            Singleton<CEClickSoundManager>.Instance.PlaySound(true);
            // Never goes below page 0.
            m_currentPage = Mathf.Max(m_currentPage - 1, 0);
            LoadCurrentWorldPreview();
            CheckNavigationButtonState();
            RefreshButtons();
        }
    }

    
    /// <summary>
    /// Display next level page
    /// </summary>
    /// <param name="uiObject">null</param>
    void OnNextButtonClick(IUIObject uiObject)
    {
        if (m_nextButton.StateNum == (int)NavigationButtonState.DISPLAYED)
        {
            m_nextButton.SetValueChangedDelegate(null);
            Singleton<CEClickSoundManager>.Instance.PlaySound(false);
            m_nextButton.SetToggleState((int)NavigationButtonState.HIDDEN);
            m_nextButton.SetValueChangedDelegate(OnNextButtonClick);
        }
        else
        {
            Singleton<CEClickSoundManager>.Instance.PlaySound(true);
            // Never goes past the last page.
            m_currentPage = Mathf.Min(m_currentPage + 1, (Singleton<CEGameManager>.Instance.GetLevelsNumber() - 1) / m_levelButtonsSettings.m_displayedButtonsCnt);
            LoadCurrentWorldPreview();
            CheckNavigationButtonState();
            RefreshButtons();
        }
    }

    /// <summary>
    /// Called by the garageButton UIButton object. Allows to display the garage panel
    /// </summary>
    /// <param name="uiObject">null</param>
    void OnGarageClick(IUIObject uiObject)
    {
        Singleton<CEClickSoundManager>.Instance.PlaySound(true);
        Singleton<CEMenuManager>.Instance.DisplayPanel(CEMenuManager.Panels.GARAGE);
    }

    /// <summary>
    /// Load the preview of the current world
    /// </summary>
    void LoadCurrentWorldPreview()
    {
        if (m_worldBackgroundButton != null)
        {
            // Pages beyond the list of material names get no load attempt.
            if (m_currentPage < m_worldBackgroundsMaterialNames.Length && m_worldMaterials[m_currentPage] == null)
            {
                m_worldMaterials[m_currentPage] = Resources.Load(m_worldBackgroundsMaterialNames[m_currentPage], typeof(Material)) as Material;
            }

            // sharedMaterial assigns the material without creating a per-renderer copy. Pages
            // beyond the list keep the material shown.
            if (m_currentPage < m_worldMaterials.Length)
                m_worldBackgroundButton.renderer.sharedMaterial = m_worldMaterials[m_currentPage];
        }
    }


    #endregion
}
