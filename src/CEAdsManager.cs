/*
 * Wraps the AdMob plugin: initialization hooks handlers onto the Android event hub, and the public
 * methods request and show interstitials and create, hide and destroy a banner. Interstitial
 * completion is reported through one stored callback, fired on dismissal, load failure or leaving
 * the app, so a caller waiting on an ad resumes in each of those cases. A count of unavailable
 * interstitials is kept in PlayerPrefs and sent to analytics, one event per count, the next time
 * an interstitial is presented.
 */
using UnityEngine;

public class CEAdsManager : Singleton<CEAdsManager>
{
	#region Const
	public const int C_MAX_LEVEL_WITHOUT_ADS = 1;
	#endregion
	
	#region Exposed member
	public string m_publisherID;
	public string m_androidInterstitialID;
	public string m_iOSInterstitialID;
	public string m_androidBannerID;
	public string m_iOSBannerID;
	#endregion
	
	#region Member variables
	private OnInterstitialEnd m_onInterstitialEndDelegate;
	private bool m_isBannerDisplayed;

	public delegate void OnInterstitialEnd();
	#endregion

	#region Component things
	/// <summary>
	/// The handlers go onto static events, so they stay attached across scene loads until OnDestroy
	/// removes them.
	/// </summary>
	public override void InitializeComponent()
	{
		AdMob.init(m_publisherID, m_publisherID);

		AdMobAndroidManager.interstitialDismissingScreenEvent += interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent += interstitialLeavingApplicationEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent += interstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
		AdMobAndroidManager.dismissingScreenEvent += dismissingScreenEvent;
		AdMobAndroidManager.failedToReceiveAdEvent += failedToReceiveAdEvent;
		AdMobAndroidManager.leavingApplicationEvent += leavingApplicationEvent;
		AdMobAndroidManager.presentingScreenEvent += presentingScreenEvent;
		AdMobAndroidManager.receivedAdEvent += receivedAdEvent;
	}

	void OnDestroy()
	{
		// Detaching here stops the static events from calling into the destroyed manager.
		AdMobAndroidManager.interstitialDismissingScreenEvent -= interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent -= interstitialLeavingApplicationEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent -= interstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
		AdMobAndroidManager.dismissingScreenEvent -= dismissingScreenEvent;
		AdMobAndroidManager.failedToReceiveAdEvent -= failedToReceiveAdEvent;
		AdMobAndroidManager.leavingApplicationEvent -= leavingApplicationEvent;
		AdMobAndroidManager.presentingScreenEvent -= presentingScreenEvent;
		AdMobAndroidManager.receivedAdEvent -= receivedAdEvent;
	}
	
	void OnLevelWasLoaded(int level)
	{
		// Reads the current scene index, not the parameter: scenes 0 and 1 keep their banner, and
		// any later scene removes it.
		if(Application.loadedLevel > 1)
		{
			DestroyBanner();
		}
	}
	#endregion
	#region CEAds
	public void RequestInterstitial(bool checkLevel = false)
	{
		// With checkLevel false a request is always made; with it true, track index 1 or lower
		// skips the request and index 2 or above makes it.
		if(!checkLevel || Singleton<CESceneManager>.Instance.GetTrackIdx() > C_MAX_LEVEL_WITHOUT_ADS)
		{
			AdMob.requestInterstital(m_androidInterstitialID, m_iOSInterstitialID);
		}
	}

	public bool IsInterstitialReady()
	{
		return AdMob.isInterstitalReady();
	}

	public void DisplayInterstitial()
	{
		AdMob.displayInterstital();
	}

	public void CreateBanner(AdMobBanner banner, AdMobLocation location)
	{
		AdMob.createBanner(m_iOSBannerID, m_androidBannerID, banner, location);
		m_isBannerDisplayed = true;
	}

	public void HideBanner(bool mustHide)
	{
		// Acts only on a change of state: a shown banner with mustHide true is hidden, and a
		// hidden one with mustHide false is shown. Any other call does nothing.
		if(m_isBannerDisplayed == mustHide)
		{
			AdMobAndroid.hideBanner(mustHide);
			m_isBannerDisplayed = !mustHide;
		}
	}

	public void DestroyBanner()
	{
		AdMob.destroyBanner();
		m_isBannerDisplayed = false;
	}

	public bool IsBannerDisplayed()
	{
		return m_isBannerDisplayed;
	}
	#endregion
	
	#region Listeners
	/// <summary>
	/// Only one callback is kept, so a new call replaces the previous one, and null turns
	/// notification off.
	/// </summary>
	public void SetOnInterstialEndDelegate(OnInterstitialEnd interstitialEndDelegate)
	{
		m_onInterstitialEndDelegate = interstitialEndDelegate;
	}
	
	// Events Callbacks
	void interstitialDismissingScreenEvent()
	{
		if(m_onInterstitialEndDelegate != null)
		{
			m_onInterstitialEndDelegate();
		}
	}

	void interstitialFailedToReceiveAdEvent( string error )
	{
		if(m_onInterstitialEndDelegate != null)
		{
			m_onInterstitialEndDelegate();
		}
	}

	void interstitialLeavingApplicationEvent()
	{
		if(m_onInterstitialEndDelegate != null)
		{
			m_onInterstitialEndDelegate();
		}
	}

	void interstitialPresentingScreenEvent()
	{
		// Each count stands for one interstitial that could not be shown. For example, a stored 3
		// sends three events, and then the counter resets to 0.
		int unavailableInterstitial = GetUnavailableInterstitial();
		if(GetUnavailableInterstitial() > 0)
		{
			for( int i = 0; i < unavailableInterstitial; ++i )
			{
				Singleton<Analytics>.Instance.SendEvent("UnavailableInterstitial", string.Empty, string.Empty, int.MinValue);
			}
			ClearUnavailableInterstitial();
		}
	}
	
	void interstitialReceivedAdEvent()
	{
	}

	void dismissingScreenEvent()
	{
	}

	void failedToReceiveAdEvent( string error )
	{
	}

	void leavingApplicationEvent()
	{
	}

	void presentingScreenEvent()
	{
	}

	void receivedAdEvent()
	{
	}
	#endregion
	public static void AddUnavailableInterstitial()
	{
		// A missing key starts the count at 1, and Save writes it at once so the count survives a
		// quit.
		if(PlayerPrefs.HasKey("interstitialUnavailable"))
		{
			PlayerPrefs.SetInt("interstitialUnavailable", GetUnavailableInterstitial()+1);
		}
		else
		{
			PlayerPrefs.SetInt("interstitialUnavailable", 1);
		}

		PlayerPrefs.Save();
	}
	
	public static int GetUnavailableInterstitial()
	{
		return PlayerPrefs.GetInt("interstitialUnavailable", 0);
	}
	
	public static void ClearUnavailableInterstitial()
	{
		PlayerPrefs.SetInt("interstitialUnavailable", 0);
		PlayerPrefs.Save();
	}
}
