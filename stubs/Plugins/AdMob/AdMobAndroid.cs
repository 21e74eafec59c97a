// Stand-in for the ad plugin's (AdMob) Android-only calls.

public static class AdMobAndroid
{
	/// <summary>Hides or shows again the banner, if there is one.</summary>
	public static void hideBanner(bool shouldHide)
	{
		AdMob.HideBanner(shouldHide);
	}
}
