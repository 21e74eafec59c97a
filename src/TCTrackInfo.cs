/*
 * Runs the end-of-race results popup and the end-of-game screen as coroutines, and hands the
 * loaded cars to the AI controller. OnRaceEnd stores the results in inherited fields and starts
 * DisplayResultPanel. That coroutine reveals the lines one by one, pays out money, sends an
 * analytics event and then shows the navigation buttons. The private transitionCompleted flag
 * links the coroutine to the panel's transition callback: the coroutine polls it each frame until
 * the callback sets it. A finishing position below 4 counts as success, and each better position
 * unlocks one more award tier.
 */
using UnityEngine;
using System.Collections;

public class TCTrackInfo : CEIGameSpecificInfo
{
    /// <summary>
    /// Set by DisplayTransitionCompleted and polled by DisplayResultPanel; it is reset before each
    /// results panel is brought in.
    /// </summary>
    private bool transitionCompleted;

    public TCTrackInfo()
    {
    }

    public override void InitializeComponent()
    {
    }

    public override void OnRaceEnd(CETrackManager.ResultsInfo resultsInfo, float delay = 0f)
    {
        // A panel already exists, so a second race-end call is ignored and the first display
        // carries on.
        if (m_resultPanel != null)
        {
            return;
        }

        transitionCompleted = false;
        m_resultsInfo = resultsInfo;
        // Both fields are stored before the coroutine starts, because DisplayResultPanel reads
        // them from its first steps on.
        m_resultPanel = CETrackManager.LoadResultPopup(Vector3.right * 20f);
        StartCoroutine(DisplayResultPanel(delay));
    }

    private IEnumerator DisplayResultPanel(float delay)
    {
        UIPanelManager panelManager = UIPanelManager.instance;
        panelManager.MakeChild(m_resultPanel.gameObject);

        // Waits one frame after the panel is parented, then waits the caller's delay, before
        // anything is shown.
        yield return null;
        yield return new WaitForSeconds(delay);
        m_resultPanel.ClearBeforeDisplay(false);
        UIPanel panel = m_resultPanel.GetComponent<UIPanel>();
        // Registered before BringIn so the callback fires for this transition and releases the
        // wait loop below.
        panel.AddTempTransitionDelegate(DisplayTransitionCompleted);
        panelManager = UIPanelManager.instance;
        panelManager.BringIn(panel, UIPanelManager.MENU_DIRECTION.Forwards);
        bool success = m_resultsInfo.carPosition < 4;
        m_resultPanel.Display(success);
        // Polls every frame, so the result lines are filled only after the transition has ended
        // and the main camera has been disabled.
        while (!transitionCompleted)
        {
            yield return null;
        }

        Singleton<CETrackManager>.Instance.OnRaceNotVisible();
        
        // if success
        // You Win/Loose
        if (success)
        {
            m_resultPanel.InitResultLine(0, new CEResultLineText.InitParams("Success", string.Empty));
        }
        else
        {
            m_resultPanel.InitResultLine(0, new CEResultLineText.InitParams("Failed", string.Empty));
        }
        yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
        // you are x/y
        if (success)
        {
            m_resultPanel.InitResultLine(1, new CEResultLineText.InitParams("YOU ARE " + TCCommon.C_SUCCESS_TAG + m_resultsInfo.carPosition + "/" + m_resultsInfo.carsTotalNumber + TCCommon.C_WHITE_TAG + " !", string.Empty));
        }
        else
        {
            m_resultPanel.InitResultLine(1, new CEResultLineText.InitParams("YOU ARE " + TCCommon.C_FAILURE_TAG + m_resultsInfo.carPosition + "/" + m_resultsInfo.carsTotalNumber + TCCommon.C_WHITE_TAG + " !", string.Empty));
        }
        yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
        // completed objectives
        CEGameManager.LevelInfo currentLevelInfo = null;
        // Game-plus mode reads its own level table, so the awards and the coin value follow the
        // current mode.
        if (!CEGameManager.IsInGamePlusMode())
        {
            currentLevelInfo = Singleton<CEGameManager>.Instance.GetCurrentLevelInfo();
        }
        else
        {
            currentLevelInfo = Singleton<CEGameManager>.Instance.GetCurrentLevelInfoPlus();
        }

        float[] moneyPerPosition = new float[]
        {
            currentLevelInfo.awardLevel1,
            currentLevelInfo.awardLevel2,
            currentLevelInfo.awardLevel3
        };

        // The tiers are cumulative thresholds: position 2 meets tiers 1 and 2 but not tier 3. A
        // pause follows only a tier that was met.
        bool objective1Done = m_resultsInfo.carPosition < 4;
        m_resultPanel.InitResultLine(2, new CEResultLinePosition.InitParams(objective1Done, moneyPerPosition[0]));
        if (objective1Done)
        {
            m_resultPanel.PlayLevelCompletionSound(3);
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
        }

        bool objective2Done = m_resultsInfo.carPosition < 3;
        m_resultPanel.InitResultLine(3, new CEResultLinePosition.InitParams(objective2Done, moneyPerPosition[1]));
        if (objective2Done)
        {
            m_resultPanel.PlayLevelCompletionSound(2);
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
        }

        bool objective3Done = m_resultsInfo.carPosition < 2;
        m_resultPanel.InitResultLine(4, new CEResultLinePosition.InitParams(objective3Done, moneyPerPosition[2]));
        if (objective3Done)
        {
            m_resultPanel.PlayLevelCompletionSound(1);
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
        }
        // Cash out procedure
        if (Singleton<CEGameManager>.Instance.m_awardGainType == CEGameManager.AwardGainType.ADDING)
        {
            // bar gain total
            float objectiveMoney = 0f;
            if (objective1Done)
            {
                objectiveMoney += moneyPerPosition[0];
            }

            if (objective2Done)
            {
                objectiveMoney += moneyPerPosition[1];
            }

            if (objective3Done)
            {
                objectiveMoney += moneyPerPosition[2];
            }

            objectiveMoney *= Singleton<CEOptionsManager>.Instance.GetMoneyCoefCurrentDifficulty();
            // Coins are valued at the level's collectibleValue. Both amounts are shown and a pause
            // follows before AddMoney credits their sum.
            float coinsMoney = Singleton<CETrackManager>.Instance.GetCollectedCollectibles() * currentLevelInfo.collectibleValue;
            m_resultPanel.InitResultLine(5, "+" + objectiveMoney + " $" + "  +" + coinsMoney + "$");
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);

            CEGameManager.AddMoney(objectiveMoney + coinsMoney);
            m_resultPanel.RefreshTopBar();
            if (!CEGameManager.IsInGamePlusMode())
            {
                // The event name uses the track index; game-plus shifts it by the level count, so
                // track 3 with 10 levels reports RaceEnd-13.
                Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + Singleton<CESceneManager>.Instance.GetTrackIdx(), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), int.MinValue);
            }
            else
            {
                Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + (Singleton<CEGameManager>.Instance.GetLevelsNumber() + Singleton<CESceneManager>.Instance.GetTrackIdx()), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), int.MinValue);
            }
        }
        else
        {
            // only want highest bonus
            float objectiveMoney = 0f;
            // Otherwise only the best met tier pays; the example above gives 200 + 50 = 250.
            if (objective3Done)
            {
                objectiveMoney = moneyPerPosition[2];
            }
            else if (objective2Done)
            {
                objectiveMoney = moneyPerPosition[1];
            }
            else if (objective1Done)
            {
                objectiveMoney = moneyPerPosition[0];
            }
            objectiveMoney *= Singleton<CEOptionsManager>.Instance.GetMoneyCoefCurrentDifficulty();
            m_resultPanel.InitResultLine(5, new CEResultLineText.InitParams("+" + objectiveMoney, string.Empty));
            if (objectiveMoney != 0f)
            {
                Singleton<CESoundManager>.Instance.PlaySound(CESoundManager.Sounds.moneyGain);
            }
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);

            float coinValue = 0f;
            if (!CEGameManager.IsInGamePlusMode())
            {
                coinValue = Singleton<CEGameManager>.Instance.GetCurrentLevelInfo().collectibleValue;
            }
            else
            {
                coinValue = Singleton<CEGameManager>.Instance.GetCurrentLevelInfoPlus().collectibleValue;
            }

            // Sounds play only for non-zero amounts, so a race with no coins stays silent on this
            // line.
            if (Singleton<CETrackManager>.Instance.GetCollectedCollectibles() != 0f)
            {
                Singleton<CESoundManager>.Instance.PlaySound(CESoundManager.Sounds.moneyGain);
            }
            m_resultPanel.InitResultLine(6, new CEResultLineText.InitParams("+" + Singleton<CETrackManager>.Instance.GetCollectedCollectibles(), "x" + coinValue));
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);

            float total_gain = objectiveMoney + Singleton<CETrackManager>.Instance.GetCollectedCollectibles() * coinValue;
            if (total_gain != 0f)
            {
                Singleton<CESoundManager>.Instance.PlaySound(CESoundManager.Sounds.uiOpenPanel);
            }
            m_resultPanel.InitResultLine(7, new CEResultLineText.InitParams("+" + total_gain, string.Empty));
            yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);

            CEGameManager.AddMoney(total_gain);
            m_resultPanel.RefreshTopBar();
            if (!CEGameManager.IsInGamePlusMode())
            {
                Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + Singleton<CESceneManager>.Instance.GetTrackIdx(), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), int.MinValue);
            }
            else
            {
                Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + (Singleton<CEGameManager>.Instance.GetLevelsNumber() + Singleton<CESceneManager>.Instance.GetTrackIdx()), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), int.MinValue);
            }
        }
        // On the last level only a CONTINUE button is shown, and the coroutine ends before the
        // quit and shop buttons.
        if (success)
        {

            if (Singleton<CESceneManager>.Instance.IsLastLevel())
            {
                m_resultPanel.DisplayNextButton("CONTINUE");
                yield break;
            }
            else
            {
                m_resultPanel.DisplayNextButton("NEXT LEVEL");
                m_resultPanel.DisplayTryAgainButton("RETRY");
                m_resultPanel.DisplayLevelsButtons("LEVELS");
            }
        }
        else
        {
            // A failed race reuses the next button, labelled RETRY.
            m_resultPanel.DisplayNextButton("RETRY");
            m_resultPanel.DisplayLevelsLostButtons("LEVELS");
        }
        m_resultPanel.DisplayQuitButton("QUIT");
        m_resultPanel.DisplayShopButton("CARSHOP");
    }

    /// <summary>
    /// Ends the wait loop in DisplayResultPanel and turns off the main camera once the panel
    /// transition completes.
    /// </summary>
    private void DisplayTransitionCompleted(UIPanelBase panel, EZTransition transition)
    {
        transitionCompleted = true;
        Camera.main.enabled = false;
    }

    private void DisplayEndGameTransitionCompleted(UIPanelBase panel, EZTransition transition)
    {
        transitionCompleted = true;
    }
    
    /// <summary>
    /// Publishes the track's vehicle array as the shared race list and starts AI control with the
    /// player car and checkpoint distances, so cars and checkpoints must already be loaded.
    /// </summary>
    public override void OnCarsLoaded()
    {
        CETrackManager trackManager = Singleton<CETrackManager>.Instance;
        CEIVehicleBehaviour.s_vehiclesInRace = trackManager.m_vehicles;
        CEAIVehicleController.Init(trackManager.m_vehicles, trackManager.GetPlayerCar(), Singleton<CECheckpointsContainer>.Instance.m_checkPointDistances);
    }

    public override void OnGameEnd(float delay = 0f)
    {
        // An existing end-game screen instance makes repeated calls do nothing.
        if (Singleton<CEEndGameScreen>.Instance != null)
        {
            return;
        }

        CEEndGameScreen endGameScreen = CETrackManager.LoadEndGameScreen(Vector3.right * 20f);
        StartCoroutine(DisplayEndGameScreen(endGameScreen, delay));
    }

    private IEnumerator DisplayEndGameScreen(CEEndGameScreen endGameScreen, float delay)
    {
        UIPanelManager panelManager = UIPanelManager.instance;
        panelManager.MakeChild(endGameScreen.gameObject);

        yield return null;
        yield return new WaitForSeconds(delay);
        UIPanel panel = endGameScreen.GetComponent<UIPanel>();
        transitionCompleted = false;
        // Dismisses the current panel before the end screen is brought in; no transition is
        // awaited here.
        UIPanelManager.instance.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
        UIPanelManager.instance.BringIn(panel, UIPanelManager.MENU_DIRECTION.Forwards);

        endGameScreen.Display(CEGameManager.IsInGamePlusMode());

        // Count minus one is the last buyable vehicle, for example index 7 of 8; that vehicle is
        // unlocked and then selected.
        CEOptionsManager.SetCarAvailable(Singleton<CEGameManager>.Instance.GetBuyableVehicleCnt() - 1);
        CEOptionsManager.SetSelectedVehicle(Singleton<CEGameManager>.Instance.GetBuyableVehicleCnt() - 1);
    }
}
