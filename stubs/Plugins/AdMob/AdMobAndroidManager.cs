// Stand-in for the ad plugin's (AdMob) event manager: the events the plugin raises for banners and
// interstitials.
using System;

// Failures and taps on an ad never happen here (the placeholder ad is always there and nobody
// taps it), so some events are never raised.
#pragma warning disable CS0067
public static class AdMobAndroidManager
{
	// Banner
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action presentingScreenEvent;
	public static event Action dismissingScreenEvent;
	public static event Action leavingApplicationEvent;

	// Interstitial
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;
	public static event Action interstitialPresentingScreenEvent;
	public static event Action interstitialDismissingScreenEvent;
	public static event Action interstitialLeavingApplicationEvent;

	/// <summary>Forgets the handlers of the events raised here, as a fresh start of the application.</summary>
	internal static void Reset()
	{
		receivedAdEvent = null;
		interstitialReceivedAdEvent = null;
		interstitialPresentingScreenEvent = null;
		interstitialDismissingScreenEvent = null;
	}

	internal static void OnReceivedAd()
	{
		if (receivedAdEvent != null)
		{
			receivedAdEvent();
		}
	}

	internal static void OnInterstitialReceivedAd()
	{
		if (interstitialReceivedAdEvent != null)
		{
			interstitialReceivedAdEvent();
		}
	}

	internal static void OnInterstitialPresentingScreen()
	{
		if (interstitialPresentingScreenEvent != null)
		{
			interstitialPresentingScreenEvent();
		}
	}

	internal static void OnInterstitialDismissingScreen()
	{
		if (interstitialDismissingScreenEvent != null)
		{
			interstitialDismissingScreenEvent();
		}
	}
}
