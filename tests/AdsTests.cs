/*
 * Follows the ad banner through the menus into a race, and an interstitial from a race's result
 * popup to the next level, by typed commands and the engine's log.
 */
using UnityEngine;
using Xunit;

public class AdsTests : RaceTest
{
  [Fact]
  public void TheBannerShowsOnHomeHidesOnTheOtherPanelsAndARaceRemovesIt()
  {
    Boot();
    Boot();
    Assert.True(AdMob.IsBannerCreated);
    Assert.False(AdMob.IsBannerHidden);
    // On LevelSelection the banner stays created but is hidden; Back to Home shows it again.
    Run("click Play");
    Run("wait 0.5");
    Assert.True(AdMob.IsBannerHidden);
    Run("click Back");
    Run("wait 0.5");
    Assert.False(AdMob.IsBannerHidden);
    Run("click Play");
    Run("wait 0.5");
    Run("click 1");
    Run("wait 0.5");
    Assert.Equal(2, Application.loadedLevel);
    // Once the race scene, level 2, is loaded, the banner is no longer created at all, not just
    // hidden.
    Assert.False(AdMob.IsBannerCreated);
    AssertNoException();
  }

  /// <summary>
  /// The race asks for an interstitial past level 1; the result popup's button shows it, which sends
  /// the ones missed before, and loads the next level when it is over.
  /// </summary>
  [Fact]
  public void AfterARacePastLevelOneAnInterstitialComesBeforeTheNextLevel()
  {
    StartRace(0, () =>
    {
      CEGameManager.SetLevelLocked(2, false);
      CEGameManager.LevelInfo level = Singleton<CEGameManager>.Instance.GetLevelInfo(2);
      level.lapsToWin = 1;
      level.opponents = new CEGameManager.OpponentInfo[0];
      // Two missed interstitials counted beforehand: showing the next one sends one
      // UnavailableInterstitial event for each and brings the count back to 0.
      CEAdsManager.AddUnavailableInterstitial();
      CEAdsManager.AddUnavailableInterstitial();
    }, 2);
    // With one lap to win and no opponents, the player's first lap ends the race.
    DriveUntil(() => Player().m_currentLap >= 1, 40.0f);
    Run("wait 5");
    Assert.Contains("AdMob: interstitial received", EngineHost.Log);

    Run("click NEXT LEVEL");
    Assert.Contains("AdMob: interstitial displayed", EngineHost.Log);
    Assert.Equal(2, EngineHost.Log.FindAll(line => line == "Analytics: UnavailableInterstitial//").Count);
    Assert.Equal(0, CEAdsManager.GetUnavailableInterstitial());
    Run("wait 0.5");
    Assert.Equal(3, Singleton<CESceneManager>.Instance.GetTrackIdx());
    AssertNoException();
  }
}
