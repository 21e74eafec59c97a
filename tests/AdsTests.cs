using UnityEngine;
using Xunit;

public class AdsTests : GameTest
{
  [Fact]
  public void TheBannerShowsOnHomeHidesOnTheOtherPanelsAndARaceRemovesIt()
  {
    Boot();
    Boot();
    Assert.True(AdMob.IsBannerCreated);
    Assert.False(AdMob.IsBannerHidden);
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
    Assert.False(AdMob.IsBannerCreated);
    Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Exception:"));
  }

  /// <summary>
  /// Nothing calls the interstitial yet (the race's end will): it is driven through CEAdsManager.
  /// </summary>
  [Fact]
  public void AnInterstitialComesPastLevelOneAndSendsTheMissedOnesWhenShown()
  {
    Boot();
    CEAdsManager.AddUnavailableInterstitial();
    CEAdsManager.AddUnavailableInterstitial();
    CEGameManager.SetLevelLocked(2, false);
    Boot();
    Run("click Play");
    Run("wait 0.5");
    Run("click 1");
    Run("wait 0.5");
    CEAdsManager.Instance.RequestInterstitial(true);
    Assert.False(CEAdsManager.Instance.IsInterstitialReady());

    Boot();
    Run("click Play");
    Run("wait 0.5");
    Run("click 2");
    Run("wait 0.5");
    CEAdsManager ads = CEAdsManager.Instance;
    ads.RequestInterstitial(true);
    Assert.True(ads.IsInterstitialReady());
    bool ended = false;
    ads.SetOnInterstialEndDelegate(() => ended = true);
    ads.DisplayInterstitial();
    Assert.True(ended);
    Assert.Equal(2, EngineHost.Log.FindAll(line => line == "Analytics: UnavailableInterstitial//").Count);
    Assert.Equal(0, CEAdsManager.GetUnavailableInterstitial());
  }
}
