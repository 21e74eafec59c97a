/*
 * Shows one level's button on the level selection grid, and starts that level when it is clicked.
 * CELevelSelectionPanel calls InitLevelButton each time it refreshes a page. That call detaches
 * the click handler, stores the level's result and lock flag, and sets the background, icons,
 * medals and best time from the save data. It can then let game-plus data override the lock state
 * before reattaching OnLevelClick. OnLevelClick relies on m_trackResult, m_isLocked and
 * m_levelNumber as set by the last InitLevelButton, so it must not run before that call.
 */
using System;
using UnityEngine;

/// <summary>
/// Display level buttons in LevelSelectionPanel
/// </summary>
public class CELevelButton : FlashReadyMonoBehaviour
{
    /// <summary>
    /// Number of the current level
    /// </summary>
    [SerializeField]
    int m_levelNumber = -1;

	/// <summary>
	/// Background sprite
	/// </summary>
	[SerializeField]
	UIStateToggleBtn m_background = null;
	
    /// <summary>
    /// Icon displayed if the level is locked
    /// </summary>
    [SerializeField]
	UIButton m_lockedIcon = null;
	
    /// <summary>
    /// Icon displayed if the level is completed
    /// </summary>
	[SerializeField]
	UIButton m_completedIcon = null;

	/// <summary>
	/// Text containing the level number
	/// </summary>
	[SerializeField]
	SpriteText m_levelNumberText = null;

    /// <summary>
    /// Text containing the best time
    /// </summary>
    [SerializeField]
    SpriteText m_bestTimeText = null;

    /// <summary>
    /// Is it showing the locked state
    /// </summary>
    [SerializeField]
    bool m_isLocked = false;

    /// <summary>
    /// Array of medal panel components for each difficulty level
    /// </summary>
    [SerializeField]
    UIStateToggleBtn[] m_completionLevels;

    /// <summary>
    /// Toggle state comes from the game-plus result's easy completion count, clamped to at least 0.
    /// It is 0 when the level is locked or not completed.
    /// </summary>
    [SerializeField]
    UIStateToggleBtn m_gamePlusCompletion;

    /// <summary>
    /// Kept from the latest InitLevelButton so OnLevelClick can restore the matching background
    /// state (UNLOCK or INIT).
    /// </summary>
    CEGameManager.TrackResultInfo m_trackResult;

    /// <summary>
    /// Widths, heights and character size are multiplied in place, so scaling only on the first
    /// init stops repeated page refreshes from compounding it.
    /// </summary>
    bool m_firstInit = true;


    #region FlashReadyMonoBehaviour

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="FlashReadyMonoBehaviour"/>
    public override void InitializeComponent()
    {
    }

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="MonoBehaviour"/>
    void OnDestroy()
    {
        m_background = null;
        m_lockedIcon = null;
        m_levelNumberText = null;
        m_bestTimeText = null;
        m_completedIcon = null;
        // Array.Clear empties the medal slots before the array reference itself is dropped.
        Array.Clear(m_completionLevels, 0, m_completionLevels.Length);
        m_completionLevels = null;
        m_gamePlusCompletion = null;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initialize this level button thanks to the save file information
    /// </summary>
    /// <param name="resultInfo">Object containing save file information about the level</param>
    public void InitLevelButton(CEGameManager.TrackResultInfo resultInfo, CEGameManager.TrackResultInfo gamePlusResultInfo, float size = 1.0f)
    {
        m_trackResult = resultInfo;
        // The click handler stays detached for the whole setup and is reattached at the end, so
        // the toggle changes made here run with no handler attached.
        m_background.SetValueChangedDelegate(null);

        m_levelNumber = resultInfo.levelID;
        m_isLocked = resultInfo.isLevelLocked;

        // Example: with size 0.8, a character size of 2 becomes 1.6 and a width of 4 becomes 3.2,
        // only on the first call; later calls with the same size leave them as they are.
        if (m_firstInit && size != 1.0f)
        {
            m_levelNumberText.SetCharacterSize(m_levelNumberText.characterSize * size);
            m_background.width *= size;
            m_background.height *= size;
            m_lockedIcon.width *= size;
            m_lockedIcon.height *= size;
        }


        m_levelNumberText.Text = m_levelNumber.ToString();

        if (!resultInfo.isLevelLocked)
        {
            m_levelNumberText.SetColor(Color.white);

            if (m_lockedIcon != null)
            {
                m_lockedIcon.Hide(true);
            }

            if (m_bestTimeText != null)
                m_bestTimeText.Hide(false);

            // Unlocked but never completed: INIT background, no completed icon, every medal slot
            // NOT_COMPLETED and game-plus state 0.
            if (!resultInfo.isLevelCompleted)
            {
                if (m_background != null)
                {
                    m_background.SetToggleState((int)LevelState.INIT, true);
                }

                if (m_completedIcon != null)
                {
                    m_completedIcon.Hide(true);
                }

                if (m_completionLevels != null)
                {
                    for (int i = 0; i < m_completionLevels.Length; i++)
                    {
                        if (m_completionLevels[i] != null)
                        {
                            m_completionLevels[i].SetToggleState((int)CompletionState.NOT_COMPLETED);
                        }
                    }
                }

                if (m_gamePlusCompletion != null)
                    m_gamePlusCompletion.SetToggleState(0);
            }
            else
            {
                if (m_background != null)
                {
                    m_background.SetToggleState((int)LevelState.UNLOCK, true);
                }

                if (m_completedIcon != null)
                {
                    m_completedIcon.Hide(false);
                }

                // An easy count of -1 leaves the medal slots as they were. Each slot gets the
                // highest difficulty whose count is greater than its index. Example: Hard 0,
                // Medium 1, Easy 3 over four slots gives MEDIUM, EASY, EASY, NOT_COMPLETED.
                if (resultInfo.levelCompletionEasy != -1 && m_completionLevels != null)
                {
                    for (int i = 0; i < m_completionLevels.Length; i++)
                    {
                        if (m_completionLevels[i] != null)
                        {
                            if (i < resultInfo.levelCompletionHard)
                            {
                                m_completionLevels[i].SetToggleState((int)CompletionState.HARD);
                            }
                            else if (i < resultInfo.levelCompletionMedium)
                            {
                                m_completionLevels[i].SetToggleState((int)CompletionState.MEDIUM);
                            }
                            else if (i < resultInfo.levelCompletionEasy)
                            {
                                m_completionLevels[i].SetToggleState((int)CompletionState.EASY);
                            }
                            else
                            {
                                m_completionLevels[i].SetToggleState((int)CompletionState.NOT_COMPLETED);
                            }
                        }
                    }
                }

                // Mathf.Max maps a -1 easy count to state 0. A count of 2 selects toggle state 2.
                if (m_gamePlusCompletion != null)
                    m_gamePlusCompletion.SetToggleState(Mathf.Max(gamePlusResultInfo.levelCompletionEasy, 0));
            }
        }
        else
        {
            // Locked: grey number, LOCK background, lock icon shown, completed icon and best time
            // hidden, and all medals reset.
            m_levelNumberText.SetColor(CEMenuManager.C_GREY);

            if (m_completedIcon != null)
            {
                m_completedIcon.Hide(true);
            }
            
            if (m_background != null)
            {
                m_background.SetToggleState((int)LevelState.LOCK, true);
            }

            if (m_lockedIcon != null)
            {
                m_lockedIcon.Hide(false);
            }


            if (m_completionLevels != null)
            {
                for (int i = 0; i < m_completionLevels.Length; i++)
                {
                    if (m_completionLevels[i] != null)
                    {
                        m_completionLevels[i].SetToggleState((int)CompletionState.NOT_COMPLETED);
                    }
                }
            }

            if (m_gamePlusCompletion != null)
                m_gamePlusCompletion.SetToggleState(0);

            if (m_bestTimeText != null)
            {
                m_bestTimeText.Hide(true);
            }
        }

        if (m_bestTimeText != null)
        {
            // Int32.MaxValue marks a level with no recorded time, which is shown as "-". Any other
            // value is formatted by CEVehicleUTils.SecondsToTime.
            if (resultInfo.bestTime != Int32.MaxValue)
            {
                m_bestTimeText.Text = CEVehicleUTils.SecondsToTime(resultInfo.bestTime);
            }
            else
            {
                m_bestTimeText.Text = "-";
            }
            
        }

        // If we are in game plus mode, use gameplus values to display the button
        if (CEGameManager.IsInGamePlusMode())
        {
            // In game-plus mode, the lock icon and the m_isLocked flag checked by OnLevelClick
            // follow the game-plus result. The background, medals and best time keep the values
            // set from resultInfo.
            if (gamePlusResultInfo.isLevelLocked)
            {
                if (m_lockedIcon != null)
                {
                    m_lockedIcon.Hide(false);
                    if (m_completedIcon != null)
                        m_completedIcon.Hide(true);
                }
            }
            else if (m_lockedIcon != null)
            {
                m_lockedIcon.Hide(true);
            }

            m_isLocked = gamePlusResultInfo.isLevelLocked;
        }

        m_background.SetValueChangedDelegate(OnLevelClick);

        // After this, later calls skip the size scaling.
        m_firstInit = false;
    }

    /// <summary>
    /// Start the selected level
    /// </summary>
    /// <param name="uiObject">null</param>
    void OnLevelClick(IUIObject uiObject)
    {
        // A locked level only resets its background to LOCK and plays the sound with false;
        // nothing is loaded.
        if (m_isLocked)
        {
            if (m_background != null)
            {
                m_background.SetState((int)LevelState.LOCK);
            }
            Singleton<CEClickSoundManager>.Instance.PlaySound(false);
        }
        else
        {
            if (m_background != null)
            {
                // Resets the background to the same state InitLevelButton chose for this level.
                if (m_trackResult.isLevelCompleted)
                {
                    m_background.SetState((int)LevelState.UNLOCK);
                }
                else
                {
                    m_background.SetState((int)LevelState.INIT);
                }
            }
            Singleton<CEClickSoundManager>.Instance.PlaySound(true);
            // Loads by the levelID taken from the result, not by the button's index in the grid.
            Singleton<CESceneManager>.Instance.LoadTrackScene(m_levelNumber);
        }
    }
    #endregion
}
