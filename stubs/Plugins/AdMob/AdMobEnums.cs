// Stand-in for the ad plugin's (AdMob) banner type and banner location enums.

public enum AdMobBanner
{
	JUNGLE,
}

public enum AdMobLocation
{
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT,
	CENTER,
	BOTTOM_LEFT,
	BOTTOM_CENTER,
	BOTTOM_RIGHT,
}
