// Stand-in for the ad plugin's (AdMob) banner type and banner location enums.

public enum AdMobBanner
{
	JUNGLE,
}

public enum AdMobLocation
{
	BOTTOM_RIGHT,
}
