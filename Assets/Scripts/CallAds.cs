using UnityEngine;

public class CallAds : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Google - App ID
		AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
		
		// Google - Banner
		// Banner -AdMobAndroidAd - Slot
		AdMobAndroid.createBanner("YOUR_ADMOB_BANNER_UNIT_ID", AdMobAndroidAd.FULL_BANNER, AdMobAdPlacement.TOP_CENTER);
		
		// Google - Interstital
		AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
	}
}
