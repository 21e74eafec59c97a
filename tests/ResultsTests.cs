/*
 * Races a level to its end and checks the result popup, the money paid, the best results saved,
 * the analytics line and where each popup button leads. RaceToTheEnd changes the level before the
 * race: one lap, opponentsAhead opponents, FinishedAtTheStart given to FirstAICarDrivenBy, then
 * the test's own set-up. The player then drives until lap 1. The popup fills over time, so most
 * tests wait about 5 s before reading the whole Panel() text or clicking.
 */
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// A level raced to its end from the home menu, then the result popup: its lines, the payout, the
/// progress saved, the buttons that lead on and the end of the game.
/// </summary>
public class ResultsTests : RaceTest
{
  /// <summary>
  /// An opponent over the line as soon as the race starts, which then leaves the track.
  /// </summary>
  class FinishedAtTheStart : CEIVehicleController
  {
    /// <summary>
    /// Both overrides are empty: the controller needs no set-up and does nothing on respawn.
    /// </summary>
    public override void InitializeComponent()
    {
    }

    public override void OnRespawn()
    {
    }

    /// <summary>
    /// Each frame while m_isDriving is set, the lap is set to the race's lap count, so the car
    /// counts as finished. When driving stops after a lap was recorded, the object is deactivated.
    /// A car still at lap 0 then stays active.
    /// </summary>
    void Update()
    {
      CEVehicle vehicle = GetComponent<CEVehicle>();
      if (m_isDriving)
      {
        vehicle.m_currentLap = CEAIVehicleController.s_lapsNumber;
      }
      else if (vehicle.m_currentLap > 0)
      {
        gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// The level (1 unless given) is one lap, with that many opponents finished at the start, then
  /// the changes given; the player drives the lap.
  /// </summary>
  void RaceToTheEnd(System.Action setUp = null, int level = 1, int opponentsAhead = 0, string game = Game.C_DEFAULT_GAME)
  {
    StartRace(0, () =>
    {
      CEGameManager.LevelInfo levelInfo = Singleton<CEGameManager>.Instance.GetLevelInfo(level);
      levelInfo.lapsToWin = 1;
      // A new array of opponentsAhead entries, each with car info index 0. With 0 the level has no
      // opponents.
      levelInfo.opponents = new CEGameManager.OpponentInfo[opponentsAhead];
      for (int i = 0; i < opponentsAhead; i++)
      {
        levelInfo.opponents[i] = new CEGameManager.OpponentInfo { opponentCarInfoIndex = 0 };
      }
      FirstAICarDrivenBy(typeof(FinishedAtTheStart));
      // The caller's set-up runs last, so it can override the changes above.
      if (setUp != null)
      {
        setUp();
      }
    }, level, game);
    // The drive stops at lap 1 or after 40, and the assertion then requires exactly 1.
    DriveUntil(() => Player().m_currentLap >= 1, 40.0f);
    Assert.Equal(1, Player().m_currentLap);
  }

  [Fact]
  public void ThePopupFillsLineByLineThenPaysTheBestAwardTimesTheDifficultysCoefficientOnce()
  {
    // Difficulty 1 gives the coefficient 1.5, so the FIRST award of 2000 pays 3000. With 7 coins,
    // for example, the total is 3000 + 70 = 3070.
    RaceToTheEnd(() => CEOptionsManager.SetDifficulty(1));
    Run("wait 1");
    // After 1 s only the first lines are filled: there is no Total yet and the money still shows
    // 0.
    string partial = Panel();
    Assert.StartsWith("panel ResultPopup\n  Result: Success\n  Place: YOU ARE 1/1 !\n", partial);
    Assert.DoesNotContain("Total", partial);
    Assert.Contains("\n  Money: 0", partial);

    Run("wait 4");
    int coins = Singleton<CETrackManager>.Instance.GetCollectedCollectibles();
    float total = 2000.0f * 1.5f + coins * 10.0f;
    Assert.Equal("panel ResultPopup\n  Result: Success\n  Place: YOU ARE 1/1 !\n  Top3: TOP 3 +500 done\n  Top2: TOP 2 +1000 done\n  First: FIRST +2000 done\n  Award: +3000\n  Coins: +" + coins + " x10\n  Total: +" + total + "\n  Money: " + total
      + "\n  Next: NEXT LEVEL\n  TryAgain: RETRY\n  Levels: LEVELS\n  Quit: QUIT\n  Shop: CARSHOP", Panel());
    Run("wait 5");
    Assert.Equal(total, CEGameManager.GetMoney());
    // The analytics line must appear exactly once, and the money equals the total once, not twice.
    Assert.Single(EngineHost.Log, line => line == "Analytics: RaceEnd-1/1/0");
    AssertNoException();
  }

  [Theory]
  [InlineData(Game.C_CAR)]
  [InlineData(Game.C_FORMULA)]
  [InlineData(Game.C_MOTO)]
  public void CumulativeAwardsSumTheObjectivesReachedInOneLineAndArePaidOnce(string game)
  {
    RaceToTheEnd(() =>
    {
      // ADDING sums every objective reached: 500 + 1000 + 2000 = 3500, times 1.5 = 5250, shown on
      // a single Award line with the coin money.
      Singleton<CEGameManager>.Instance.m_awardGainType = CEGameManager.AwardGainType.ADDING;
      CEOptionsManager.SetDifficulty(1);
    }, 1, 0, game);
    Run("wait 4");
    int coins = Singleton<CETrackManager>.Instance.GetCollectedCollectibles();
    float total = 3500.0f * 1.5f + coins * 10.0f;
    // With 4 coins, for example, the line is "Award: +5250 $  +40$" and the money is 5290.
    Assert.Contains("\n  First: FIRST +2000 done\n  Award: +5250 $  +" + coins * 10 + "$\n  Money: " + total + "\n  Next: NEXT LEVEL\n", Panel());
    Run("wait 5");
    Assert.Equal(total, CEGameManager.GetMoney());
    Assert.Single(EngineHost.Log, line => line.StartsWith("Analytics: RaceEnd-1/1/0"));
    AssertNoException();
  }

  [Fact]
  public void AWinUnlocksTheNextLevelAndTheLevelSelectionShowsTheBestPlaceAndTime()
  {
    RaceToTheEnd(() => CEOptionsManager.SetDifficulty(1));
    float raceTime = RaceTime();
    int bestTime = CEGameManager.GetLevelBestTime(1);
    // The best time is kept in milliseconds and must lie within 150 below the race time. A 31.2 s
    // race allows 31050 to 31200.
    Assert.InRange(bestTime, (raceTime - 0.15f) * 1000.0f, raceTime * 1000.0f);
    // This win at difficulty 1 leaves place 1 for difficulties 0 and 1 and -1, no place, for 2.
    Assert.Equal(new[] { 1, 1, -1 }, new[] { CEGameManager.GetLevelBestPositionPerDifficulty(1, 0), CEGameManager.GetLevelBestPositionPerDifficulty(1, 1), CEGameManager.GetLevelBestPositionPerDifficulty(1, 2) });

    Run("wait 5");
    Run("click LEVELS");
    Run("wait 1");
    // Level 1 shows its best time formatted by SecondsToTime, level 2 is unlocked with no time,
    // and level 3 is still locked.
    Assert.Contains("\n  level 1: white [state 1] completed time " + CEVehicleUTils.SecondsToTime(bestTime) + " medals 2 2 2 plus 0\n  level 2: white [state 0] time - medals 0 0 0 plus 0\n  level 3: grey [state 2] lock medals 0 0 0 plus 0\n", Run("show"));
    Assert.Equal(2, CEGameManager.GetLastUnlockedLevel());
    AssertNoException();
  }

  /// <summary>
  /// Second place reaches two objectives but not the level's minPosToWin (first).
  /// </summary>
  [Fact]
  public void APlaceBelowMinPosToWinUnlocksNothingAndASlowerTimeIsNotKept()
  {
    // A stored best of 1000 that this race cannot beat, and one opponent already finished, so the
    // player places 2nd.
    RaceToTheEnd(() => CEGameManager.SetLevelBestTime(1, 1000), 1, 1);
    Assert.True(CEGameManager.IsLevelLocked(2));
    Assert.Equal(1, CEGameManager.GetLastUnlockedLevel());
    Assert.Equal(1000, CEGameManager.GetLevelBestTime(1));
    Assert.Equal(2, CEGameManager.GetLevelBestPositionPerDifficulty(1, 0));
    AssertNoException();
  }

  /// <summary>
  /// The plus levels take the last level's laps and opponents.
  /// </summary>
  [Fact]
  public void InPlusModeAWinGoesToThePlusProgressOnly()
  {
    RaceToTheEnd(() =>
    {
      CEGameManager.LevelInfo lastLevel = Singleton<CEGameManager>.Instance.GetLevelInfo(Settings.C_LEVELS_COUNT);
      lastLevel.lapsToWin = 1;
      lastLevel.opponents = new CEGameManager.OpponentInfo[0];
      CEOptionsManager.SetCarAvailable(2);
      // Car 2 is made available and selected before the race. The assertions then find only the
      // plus progress changed.
      CEOptionsManager.SetSelectedVehicle(2);
    });
    Assert.False(CEGameManager.IsLevelLockedPlus(2));
    Assert.Equal(2, CEGameManager.GetLastUnlockedLevelPlus());
    Assert.Equal(1, CEGameManager.GetLevelBestPositionPlus(1));
    Assert.NotEqual(int.MaxValue, CEGameManager.GetLevelBestTimePlus(1));
    Assert.True(CEGameManager.IsLevelLocked(2));
    // The normal progress keeps its empty values: -1 for the place and int.MaxValue for the time.
    Assert.Equal(-1, CEGameManager.GetLevelBestPositionPerDifficulty(1, 0));
    Assert.Equal(int.MaxValue, CEGameManager.GetLevelBestTime(1));
    Run("wait 5");
    Assert.Single(EngineHost.Log, line => line == "Analytics: RaceEnd-11/1/2");
    AssertNoException();
  }

  /// <summary>
  /// Only NEXT LEVEL moves to track 2. RETRY restarts track 1 with a countdown, and the other
  /// buttons open their panel and leave the track index at 1.
  /// </summary>
  [Theory]
  [InlineData("NEXT LEVEL", "\nrace: countdown ", 2)]
  [InlineData("RETRY", "\nrace: countdown ", 1)]
  [InlineData("LEVELS", "\npanel LevelSelection\n", 1)]
  [InlineData("QUIT", "\npanel Home\n", 1)]
  [InlineData("CARSHOP", "\npanel Garage\n", 1)]
  public void TheButtonsLeadToTheirScene(string button, string shown, int trackIdx)
  {
    RaceToTheEnd();
    Run("wait 5");
    Run("click " + button);
    Run("wait 1");
    Assert.Contains(shown, Run("show"));
    Assert.Equal(trackIdx, Singleton<CESceneManager>.Instance.GetTrackIdx());
    // no interstitial on level 1
    Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("AdMob: interstitial"));
    // The counter of unavailable interstitials stays 0 as well.
    Assert.Equal(0, CEAdsManager.GetUnavailableInterstitial());
    AssertNoException();
  }

  [Fact]
  public void AfterALossTheNextButtonRetries()
  {
    // Three finished opponents put the player 4/4. The award is 0, no objective is done and the
    // money is the coins times 10.
    RaceToTheEnd(null, 1, 3);
    Run("wait 5");
    int coins = Singleton<CETrackManager>.Instance.GetCollectedCollectibles();
    // After a loss the Next button reads RETRY, and the levels button is LevelsLost.
    Assert.Equal("panel ResultPopup\n  Result: Failed\n  Place: YOU ARE 4/4 !\n  Top3: TOP 3 +500\n  Top2: TOP 2 +1000\n  First: FIRST +2000\n  Award: +0\n  Coins: +" + coins + " x10\n  Total: +" + coins * 10
      + "\n  Money: " + coins * 10 + "\n  Next: RETRY\n  LevelsLost: LEVELS\n  Quit: QUIT\n  Shop: CARSHOP", Panel());

    Run("click RETRY");
    Run("wait 1");
    Assert.Contains("\nrace: countdown ", Run("show"));
    Assert.Equal(1, Singleton<CESceneManager>.Instance.GetTrackIdx());
    AssertNoException();
  }

  [Fact]
  public void WinningTheLastLevelEndsTheGameAndStartsThePlusMode()
  {
    RaceToTheEnd(() =>
    {
      // Levels 2 to C_LEVELS_COUNT are unlocked and the last one is recorded as unlocked, so the
      // race can be the last level.
      for (int level = 2; level <= Settings.C_LEVELS_COUNT; level++)
      {
        CEGameManager.SetLevelLocked(level, false);
      }
      CEGameManager.SetLastUnlockedLevel(Settings.C_LEVELS_COUNT);
    }, Settings.C_LEVELS_COUNT);
    Run("wait 5");
    Assert.EndsWith("\n  Next: CONTINUE", Panel());

    Run("click CONTINUE");
    Run("wait 0.5");
    Assert.Equal("panel EndGameScreen\n  Message: CONGRATULATIONS! EVERY LEVEL IS WON. THE LAST CAR IS YOURS: RACE THE LEVELS AGAIN WITH IT\n  Levels: LEVELS", Panel());
    // Finishing the game also makes vehicle 2 available and turns plus mode on.
    Assert.True(CEGameManager.IsGameFinished());
    Assert.True(CEOptionsManager.IsVehicleAvailable(2));
    Assert.True(CEGameManager.IsInGamePlusMode());

    Run("click LEVELS");
    Run("wait 1");
    // The level selection now shows the plus progress afresh: level 1 open, level 2 locked, no
    // times.
    Assert.Contains("\n  level 1: white [state 0] time - medals 0 0 0 plus 0\n  level 2: white [state 0] lock time - medals 0 0 0 plus 0\n", Run("show"));
    AssertNoException();
  }
}
