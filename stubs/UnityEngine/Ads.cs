// Stand-in for the ad plug-ins: AdMob for Android and Unity Ads. Each prints what was asked and shows nothing.
using System;

public enum AdMobAndroidAd { BANNER, FULL_BANNER, SMART_BANNER }

public enum AdMobAdPlacement { TOP_LEFT, TOP_CENTER, TOP_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }

public static class AdMobAndroid
{
    public static void init(string publisherId) { Console.WriteLine("AdMob: init " + publisherId); }
    public static void createBanner(string unitId, AdMobAndroidAd type, AdMobAdPlacement placement) { Console.WriteLine("AdMob: banner " + unitId + " " + type + " " + placement); }
    public static void requestInterstital(string unitId) { Console.WriteLine("AdMob: interstitial " + unitId); }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show(string zoneId = null) { Console.WriteLine("Unity Ads: show " + (zoneId ?? "default zone")); }
    }
}
