// Stand-in for the ad plugin's (AdMob) AdMob class. There is no ad network here: the banner is a
// shown/hidden/destroyed state and every interstitial request is answered with a blank placeholder ad.
using UnityEngine;

public static class AdMob
{
	static bool s_isBannerCreated;
	static bool s_isBannerHidden;
	static bool s_isInterstitialReady;

	/// <summary>A banner exists (shown or hidden).</summary>
	public static bool IsBannerCreated
	{
		get { return s_isBannerCreated; }
	}

	public static bool IsBannerHidden
	{
		get { return s_isBannerHidden; }
	}

	/// <summary>Host: forgets the banner, the interstitial and the event handlers, as a fresh start of the application.</summary>
	public static void Reset()
	{
		s_isBannerCreated = false;
		s_isBannerHidden = false;
		s_isInterstitialReady = false;
		AdMobAndroidManager.Reset();
	}

	public static void init(string androidPublisherId, string iOSPublisherId)
	{
	}

	/// <summary>Shows a banner, which receives its (blank) ad at once.</summary>
	public static void createBanner(string iOSBannerId, string androidBannerId, AdMobBanner bannerType, AdMobLocation location)
	{
		s_isBannerCreated = true;
		s_isBannerHidden = false;
		Debug.Log("AdMob: banner shown (" + bannerType + ", " + location + ")");
		AdMobAndroidManager.OnReceivedAd();
	}

	public static void destroyBanner()
	{
		if (s_isBannerCreated)
		{
			Debug.Log("AdMob: banner removed");
		}
		s_isBannerCreated = false;
		s_isBannerHidden = false;
	}

	/// <summary>Loads an interstitial: a blank placeholder ad, received at once.</summary>
	public static void requestInterstital(string androidInterstitialId, string iOSInterstitialId)
	{
		s_isInterstitialReady = true;
		Debug.Log("AdMob: interstitial received");
		AdMobAndroidManager.OnInterstitialReceivedAd();
	}

	public static bool isInterstitalReady()
	{
		return s_isInterstitialReady;
	}

	/// <summary>
	/// Shows the loaded interstitial, which the player closes at once: presenting then dismissing
	/// events; it is no longer ready. Nothing happens when none is loaded.
	/// </summary>
	public static void displayInterstital()
	{
		if (!s_isInterstitialReady)
		{
			return;
		}
		s_isInterstitialReady = false;
		AdMobAndroidManager.OnInterstitialPresentingScreen();
		Debug.Log("AdMob: interstitial displayed");
		AdMobAndroidManager.OnInterstitialDismissingScreen();
	}

	internal static void HideBanner(bool hide)
	{
		if (!s_isBannerCreated || s_isBannerHidden == hide)
		{
			return;
		}
		s_isBannerHidden = hide;
		Debug.Log(hide ? "AdMob: banner hidden" : "AdMob: banner shown");
	}
}
