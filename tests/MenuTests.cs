/*
 * Checks the menu panels from boot: Home and quitting, the money display, going back between
 * panels, level selection pages, saved options and the rate popup. Tests read the screen from the
 * show command and the engine's log; saved values set after a first Boot take effect on the next
 * one, and RestartDaysAfterThePrompt does the same for the rate popup's last date.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
  [Fact]
  public void TheGameStartsOnHomeAndEscapeThereQuits()
  {
    Boot();
    Assert.Contains("panel Home\n  Play\n  Options\n  Garage\n", Run("show"));
    // A new save starts with no money and the turbo full at 10 of 10.
    Assert.Contains("\nmoney: 0, turbo: 10/10\n", Run("show"));
    Run("key Escape");
    // Escape on Home asks the engine to quit rather than going back.
    Assert.True(EngineHost.QuitRequested);
    AssertNoException();
  }

  [Fact]
  public void MoneyFromAMillionShowsInMillions()
  {
    Boot();
    // 2500000 is shown divided by a million with two decimals, 2.50 M.
    CEGameManager.SetMoney(2500000.0f);
    CEGameManager.SetTurboCnt(3);
    Boot();
    Assert.Contains("money: 2.50 M, turbo: 3/10", Run("show"));
  }

  [Fact]
  public void PanelsGoBackWithBackOrEscapeAndQuickRequestsAreDropped()
  {
    Boot();
    Run("click Play");
    // Back comes before Play's switch has finished and is dropped, so LevelSelection is still
    // shown after the wait.
    Run("click Back");
    Run("wait 0.5");
    Assert.Contains("panel LevelSelection\n", Run("show"));
    Run("click Back");
    Run("wait 0.5");
    Assert.Contains("panel Home\n", Run("show"));
    Run("click Play");
    Run("wait 0.5");
    Run("key Escape");
    Run("wait 0.5");
    Assert.Contains("panel Home\n", Run("show"));

    Run("click Options");
    Run("wait 0.5");
    Assert.Contains("panel Options over Home\n", Run("show"));
    Run("key Escape");
    Run("wait 0.5");
    Assert.Contains("panel Home\n", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void OptionsWithoutPopupReplaceHome()
  {
    Boot();
    // With m_isOptionPopup false, Options takes Home's place instead of opening over it.
    EngineHost.SetField(Singleton<CEMenuManager>.Instance, "m_isOptionPopup", false);
    Run("click Options");
    Run("wait 0.5");
    Assert.Contains("panel Options\n", Run("show"));
  }

  [Fact]
  public void LevelSelectionOpensOnTheLastUnlockedPageAndLoadsOnlyUnlockedLevels()
  {
    Boot();
    for (int level = 2; level <= 6; level++)
    {
      CEGameManager.SetLevelLocked(level, false);
    }
    CEGameManager.SetLastUnlockedLevel(6);
    // 83456 is shown as 1:23.45, in minutes, seconds and hundredths.
    CEGameManager.SetLevelBestTime(6, 83456);
    CEGameManager.SetLevelBestPositionPerDifficulty(6, 1, 0);
    CEGameManager.SetLevelBestPositionPerDifficulty(6, 3, 2);
    // With level 6 last unlocked, the page holding level 6 opens, with the locked level 7 shown
    // grey after it.
    Run("click Play");
    Run("wait 0.5");
    Assert.Contains("  Previous [state 0]\n  Next [state 1]\n"
      + "  level 6: white [state 1] completed time 1:23.45 medals 3 1 1 plus 0\n"
      + "  level 7: grey [state 2] lock medals 0 0 0 plus 0\n", Run("show"));

    // A locked level is refused with a sound and nothing loads: the loaded level stays 1.
    Run("click 7");
    Run("wait 0.1");
    Assert.Contains("heard: Refused", Run("show"));
    Assert.Equal(1, Application.loadedLevel);

    Run("click 6");
    Assert.Contains("panel Loading over LevelSelection\n  LoadingWheel\n", Run("show"));
    Run("wait 0.1");
    Assert.Equal(2, Application.loadedLevel);
    Assert.Equal(6, Singleton<CESceneManager>.Instance.GetTrackIdx());
    // GetTrackIdx gives the level's number, 6, while m_lastTrackIdxLoaded holds it counted from
    // zero, 5.
    Assert.Equal(5, EngineHost.GetField(Singleton<CEGameManager>.Instance, "m_lastTrackIdxLoaded"));
  }

  [Fact]
  public void PageArrowsRefuseAtTheEndsAndReusedButtonsShowTheirTimes()
  {
    Boot();
    CEGameManager.SetLevelLocked(2, false);
    CEGameManager.SetLastUnlockedLevel(6);
    Run("click Play");
    Run("wait 0.5");
    Run("click Next");
    Assert.Contains("  Previous [state 0]\n  Next [state 1]\n  level 6: grey", Run("show"));
    // The first Previous returns to the page of levels 1 and 2; the second, with no page before
    // it, is refused.
    Run("click Previous");
    Run("click Previous");
    string screen = Run("show");
    Assert.Contains("  Previous [state 1]\n  Next [state 0]\n  level 1: white [state 0] time - medals 0 0 0 plus 0\n"
      + "  level 2: white [state 0] time - medals 0 0 0 plus 0\n", screen);
    Assert.Contains("heard: Refused", screen);
  }

  [Fact]
  public void OptionsAreSavedAndHoldAfterARestart()
  {
    Boot();
    Run("click Options");
    Run("wait 0.5");
    foreach (string option in new[] { "InputType", "Sound", "Vibrations", "Difficulty", "Sensibility" })
    {
      Run("click " + option);
    }
    string options = "  InputType [state 1]\n  Sound [state 1]\n  Vibrations [state 1]\n  Difficulty [state 1]\n  Sensibility [state 2]\n";
    Assert.Contains(options, Run("show"));

    // A restart reads the options back from the save: Sensibility's state 2 is a gyro sensibility
    // of 1.5, and mute leaves AudioListener.volume at 0.
    Boot();
    Assert.Equal(1, CEOptionsManager.GetInputType());
    Assert.True(CEOptionsManager.IsSoundMute());
    Assert.False(CEOptionsManager.IsUsingVibrations());
    Assert.Equal(1, CEOptionsManager.GetDifficulty());
    Assert.Equal(1.5f, Singleton<CEOptionsManager>.Instance.GetGyroSensibility());
    Assert.Equal(0.0f, AudioListener.volume);
    Run("click Options");
    Run("wait 0.5");
    string screen = Run("show");
    Assert.Contains(options, screen);
    Assert.Contains("heard: nothing", screen);
    AssertNoException();
  }

  /// <summary>
  /// Restarts the game as if the rate popup had last been asked for that many days ago.
  /// </summary>
  void RestartDaysAfterThePrompt(int days)
  {
    // The date is DateTime.Now minus that many days, written in the current culture's short date
    // form, and the game is then restarted to read it.
    CEGameRatingManager.SetLastRateGameDate(DateTime.Now.AddDays(-days).ToShortDateString());
    Boot();
    Run("wait 1");
  }

  [Fact]
  public void TheRatePopupComesEveryThreeDaysUntilThePlayerRates()
  {
    Boot();
    CEGameManager.SetLastUnlockedLevel(3);
    Boot();
    Run("wait 1");
    Assert.DoesNotContain("RatePopup", Run("show"));

    // Three days after the last prompt the popup opens over Home; Later closes it and logs
    // rateLater.
    RestartDaysAfterThePrompt(3);
    Assert.Contains("panel RatePopup over Home\n  Rate\n  Later\n  NoRate\n", Run("show"));
    Assert.Contains("Analytics: RatePopup/Displayed/", EngineHost.Log);
    Run("click Later");
    Run("wait 0.5");
    Assert.Contains("panel Home\n", Run("show"));
    Assert.Contains("Analytics: RatePopup/rateLater/", EngineHost.Log);

    // Two days is too soon; three days brings the popup back, and Rate opens the store link and
    // ends the prompts.
    RestartDaysAfterThePrompt(2);
    Assert.DoesNotContain("RatePopup", Run("show"));
    RestartDaysAfterThePrompt(3);
    Run("click Rate");
    Assert.Contains("OpenURL: " + Singleton<CEGameRatingManager>.Instance.m_ratingLinkGooglePlay, EngineHost.Log);
    Assert.Contains("Analytics: RatePopup/rating/", EngineHost.Log);
    RestartDaysAfterThePrompt(3);
    Assert.DoesNotContain("RatePopup", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void TheRatePopupWaitsForTheThirdLevelAndNoRateIsFinal()
  {
    Boot();
    // Three days have passed, but the last unlocked level is below 3, so no popup opens.
    RestartDaysAfterThePrompt(3);
    Assert.DoesNotContain("RatePopup", Run("show"));

    CEGameManager.SetLastUnlockedLevel(3);
    RestartDaysAfterThePrompt(3);
    // NoRate logs noRating, and the popup does not come back three days later.
    Run("click NoRate");
    Assert.Contains("Analytics: RatePopup/noRating/", EngineHost.Log);
    RestartDaysAfterThePrompt(3);
    Assert.DoesNotContain("RatePopup", Run("show"));
  }
}
