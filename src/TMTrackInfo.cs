/*
 * Runs the race-results and end-of-game screens, and prepares AI control once the cars are loaded.
 * OnRaceEnd loads the result panel and starts a coroutine that brings it in and waits until the
 * transition callback sets the shared transitionCompleted flag. The coroutine then fills result
 * rows one at a time with pauses, credits money, sends an analytics event and shows the follow-up
 * buttons. A finishing position below 4 counts as success. Money follows either an additive rule
 * or a best-objective-only rule, chosen by CEGameManager. OnGameEnd runs a second coroutine that
 * swaps in the end-game screen and unlocks and selects the last buyable vehicle.
 */
using UnityEngine;
using System.Collections;

public class TMTrackInfo : CEIGameSpecificInfo 
{
	/// <summary>
	/// Reset before a panel is brought in; DisplayResultPanel polls it until
	/// DisplayTransitionCompleted sets it.
	/// </summary>
	private bool transitionCompleted = false;

	public override void InitializeComponent()
	{}
	
	public override void OnRaceEnd(CETrackManager.ResultsInfo resultsInfo, float delay = 0f)
	{
		// Once a result panel is loaded, later calls return at once.
		if(m_resultPanel != null)
			return;
		transitionCompleted = false;
		m_resultsInfo = resultsInfo;
		m_resultPanel = CETrackManager.LoadResultPopup(Vector3.right * 20f);
		StartCoroutine(DisplayResultPanel(delay));
	}
	
	IEnumerator DisplayResultPanel(float delay)
	{
		UIPanelManager panelManager = UIPanelManager.instance;
		panelManager.MakeChild(m_resultPanel.gameObject);
		// One frame passes after parenting the panel before the delay starts.
		yield return null;
		yield return new WaitForSeconds(delay);
		
		m_resultPanel.ClearBeforeDisplay(false);
		UIPanel panel = m_resultPanel.GetComponent<UIPanel>();
		// This delegate fires when the bring-in transition ends and releases the wait below.
		panel.AddTempTransitionDelegate(DisplayTransitionCompleted);
		UIPanelManager.instance.BringIn(panel, UIPanelManager.MENU_DIRECTION.Forwards);
	
		// Thresholds are compared against a position number, so 1, 2 and 3 succeed here.
		bool success = m_resultsInfo.carPosition < 4;
		m_resultPanel.Display(success);
		
		while(!transitionCompleted)
		{ yield return null; }
		
		// Rows are only filled after the transition, and the race is reported not visible at that
		// point.
		Singleton<CETrackManager>.Instance.OnRaceNotVisible();
		if(success)
			m_resultPanel.InitResultLine(0, new CEResultLineText.InitParams("Success", string.Empty));
		else
			m_resultPanel.InitResultLine(0, new CEResultLineText.InitParams("Failed", string.Empty));
		yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
		
		// Both texts differ only in the colour tag around the position, shown as, for example,
		// 2/8.
		if(success)
			m_resultPanel.InitResultLine(1, new CEResultLineText.InitParams("YOU ARE [#77E036]" + m_resultsInfo.carPosition + "/" + m_resultsInfo.carsTotalNumber + "[#FFFFFF] !", string.Empty));
		else
			m_resultPanel.InitResultLine(1, new CEResultLineText.InitParams("YOU ARE [#E50309]" + m_resultsInfo.carPosition + "/" + m_resultsInfo.carsTotalNumber + "[#FFFFFF] !", string.Empty));
		yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
		
		CEGameManager.LevelInfo currentLevelInfo = null;
		if(!CEGameManager.IsInGamePlusMode())
			currentLevelInfo = Singleton<CEGameManager>.Instance.GetCurrentLevelInfo();
		else
			currentLevelInfo = Singleton<CEGameManager>.Instance.GetCurrentLevelInfoPlus();

		// Awards for objectives 1 to 3, from the normal or game-plus level info.
		float[] moneyPerPosition = new float[] { currentLevelInfo.awardLevel1, currentLevelInfo.awardLevel2, currentLevelInfo.awardLevel3 };
		
		// Position 2 meets objectives 1 and 2 but not 3; position 4 meets none.
		bool objective1Done = m_resultsInfo.carPosition < 4;
		bool objective2Done = m_resultsInfo.carPosition < 3;
		bool objective3Done = m_resultsInfo.carPosition < 2;
		m_resultPanel.InitResultLine(2, new CEResultLinePosition.InitParams(objective1Done, moneyPerPosition[0]));
		// A met objective plays a sound and adds a pause; a missed one moves straight to the next
		// row.
		if(objective1Done)
		{
			m_resultPanel.PlayLevelCompletionSound(3);
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
		}
		
		m_resultPanel.InitResultLine(3, new CEResultLinePosition.InitParams(objective2Done, moneyPerPosition[1]));
		if(objective2Done)
		{
			m_resultPanel.PlayLevelCompletionSound(2);
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
		}
		
		m_resultPanel.InitResultLine(4, new CEResultLinePosition.InitParams(objective3Done, moneyPerPosition[2]));
		if(objective3Done)
		{
			m_resultPanel.PlayLevelCompletionSound(1);
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
		}
		
		// Cumulative mode adds every objective met, so first place earns all three awards, times
		// the difficulty money coefficient, with the coins' value.
		if(Singleton<CEGameManager>.Instance.m_awardGainType == CEGameManager.AwardGainType.ADDING)
		{
			// Awards 100, 200 and 300 with position 2 and coefficient 1 give 300.
			float objectiveMoney = 0f;
			if(objective1Done)
				objectiveMoney += moneyPerPosition[0];
			if(objective2Done)
				objectiveMoney += moneyPerPosition[1];
			if(objective3Done)
				objectiveMoney += moneyPerPosition[2];
			
			objectiveMoney *= Singleton<CEOptionsManager>.Instance.GetMoneyCoefCurrentDifficulty();
			// Collected coins times the level's coin value, added on top of the objective money.
			float coinsMoney = Singleton<CETrackManager>.Instance.GetCollectedCollectibles() * currentLevelInfo.collectibleValue;
			m_resultPanel.InitResultLine(5, "+" + objectiveMoney + " $  +" + coinsMoney + "$");
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
			
			CEGameManager.AddMoney(objectiveMoney + coinsMoney);
			m_resultPanel.RefreshTopBar();
			// Game-plus events are numbered after the normal levels: with 20 levels, track index 3
			// is sent as RaceEnd-23.
			if(!CEGameManager.IsInGamePlusMode())
				Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + Singleton<CESceneManager>.Instance.GetTrackIdx(), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), CEOptionsManager.GetDifficulty());
			else
				Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + (Singleton<CEGameManager>.Instance.GetLevelsNumber() + Singleton<CESceneManager>.Instance.GetTrackIdx()), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), CEOptionsManager.GetDifficulty());
		} else {
			// Only the best objective met pays: position 2 earns the second award alone, and
			// missing the first objective leaves 0.
			float objectiveMoney = 0f;
			if(objective3Done)
				objectiveMoney = moneyPerPosition[2];
			else if(objective2Done)
				objectiveMoney = moneyPerPosition[1];
			else if(objective1Done)
				objectiveMoney = moneyPerPosition[0];

			objectiveMoney *= Singleton<CEOptionsManager>.Instance.GetMoneyCoefCurrentDifficulty();

			m_resultPanel.InitResultLine(5, new CEResultLineText.InitParams("+" + objectiveMoney, string.Empty));
			// The gain sound plays only when some money was earned.
			if(objectiveMoney != 0f)
				Singleton<CESoundManager>.Instance.PlaySound(CESoundManager.eSound.MONEYGAINOBJAMOUNT);
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
			
			float coinValue = 0f;
			if(!CEGameManager.IsInGamePlusMode())
				coinValue = Singleton<CEGameManager>.Instance.GetCurrentLevelInfo().collectibleValue;
			else
				coinValue = Singleton<CEGameManager>.Instance.GetCurrentLevelInfoPlus().collectibleValue;
			if(Singleton<CETrackManager>.Instance.GetCollectedCollectibles() != 0)
				Singleton<CESoundManager>.Instance.PlaySound(CESoundManager.eSound.MONEYGAINOBJAMOUNT);
			// The coin row shows the count and unit value, such as +12 and x5.
			m_resultPanel.InitResultLine(6, new CEResultLineText.InitParams("+" + Singleton<CETrackManager>.Instance.GetCollectedCollectibles(), "x" + coinValue));
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);

			// Objective money 200 plus 12 coins at 5 gives 260.
			float totalGain = objectiveMoney + Singleton<CETrackManager>.Instance.GetCollectedCollectibles() * coinValue;
			if(totalGain != 0f)
				Singleton<CESoundManager>.Instance.PlaySound(CESoundManager.eSound.MONEYGAINTOTALAMOUNT);
			m_resultPanel.InitResultLine(7, new CEResultLineText.InitParams("+" + totalGain, string.Empty));
			yield return new WaitForSeconds(m_resultPanel.m_timeBetweenLines);
			
			// Money is added only after every row has been shown.
			CEGameManager.AddMoney(totalGain);
			m_resultPanel.RefreshTopBar();
			if(!CEGameManager.IsInGamePlusMode())
				Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + Singleton<CESceneManager>.Instance.GetTrackIdx(), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), CEOptionsManager.GetDifficulty());
			else
				Singleton<Analytics>.Instance.SendEvent("RaceEnd-" + (Singleton<CEGameManager>.Instance.GetLevelsNumber() + Singleton<CESceneManager>.Instance.GetTrackIdx()), m_resultsInfo.carPosition.ToString(), CEOptionsManager.GetSelectedVehicle().ToString(), CEOptionsManager.GetDifficulty());
		}
		
		// A success on the last level shows only a continue button, and the coroutine stops before
		// quit and shop.
		if(success && Singleton<CESceneManager>.Instance.IsLastLevel()) {
			m_resultPanel.DisplayNextButton("CONTINUE");
			yield break;
		}
			
		if(success) {
			m_resultPanel.DisplayNextButton("NEXT LEVEL");
			m_resultPanel.DisplayTryAgainButton("RETRY");
			m_resultPanel.DisplayLevelsButtons("LEVELS");
		} else {
			m_resultPanel.DisplayNextButton("RETRY");
			m_resultPanel.DisplayLevelsLostButtons("LEVELS");
		}
		m_resultPanel.DisplayQuitButton("QUIT");
		m_resultPanel.DisplayShopButton("SHOP");
	}
	
	/// <summary>
	/// Releases the wait in DisplayResultPanel and stops the main camera from rendering.
	/// </summary>
	void DisplayTransitionCompleted(UIPanelBase panel, EZTransition transition)
	{
		transitionCompleted = true;
		Camera.main.enabled = false;
	}
	
	void DisplayEndGameTransitionCompleted(UIPanelBase panel, EZTransition transition)
	{
		transitionCompleted = true;
	}
	
	public override void OnCarsLoaded ()
	{
		CETrackManager trackManager = Singleton<CETrackManager>.Instance;
		// Publishes the track's vehicle list through the static field, then hands the AI
		// controller the vehicles, the player car and the checkpoint distances.
		CEIVehicleBehaviour.s_vehiclesInRace = trackManager.m_vehicles;
		
		CEAIVehicleController.Init(trackManager.m_vehicles, trackManager.GetPlayerCar(), Singleton<CECheckpointsContainer>.Instance.m_checkPointDistances);
	}
	
	/// <summary>
	/// Shows the end screen only once, after the delay passed in.
	/// </summary>
	public override void OnGameEnd(float delay = 0f) {
		if(Singleton<CEEndGameScreen>.Instance != null)
			return;
		CEEndGameScreen endGameScreen = CETrackManager.LoadEndGameScreen(Vector3.right * 20f);
		StartCoroutine(DisplayEndGameScreen(endGameScreen, delay));
	}
	
	/// <summary>
	/// Starts like DisplayResultPanel (parent, one frame, delay), but dismisses the current panel
	/// before bringing in the end screen and never waits for the transition.
	/// </summary>
	IEnumerator DisplayEndGameScreen(CEEndGameScreen endGameScreen, float delay) {
		UIPanelManager panelManager = UIPanelManager.instance;
		panelManager.MakeChild(endGameScreen.gameObject);
		yield return null;
		
		yield return new WaitForSeconds(delay);
		UIPanel panel = endGameScreen.GetComponent<UIPanel>();
	
		transitionCompleted = false;
		UIPanelManager.instance.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		UIPanelManager.instance.BringIn(panel, UIPanelManager.MENU_DIRECTION.Forwards);
		endGameScreen.Display(CEGameManager.IsInGamePlusMode());
		// Finishing the game unlocks the last buyable vehicle and makes it the selected one.
		CEOptionsManager.SetCarAvailable(Singleton<CEGameManager>.Instance.GetBuyableVehicleCnt() - 1);
		CEOptionsManager.SetSelectedVehicle(Singleton<CEGameManager>.Instance.GetBuyableVehicleCnt() - 1);
	}
}
