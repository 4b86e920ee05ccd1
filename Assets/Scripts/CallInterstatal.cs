/*
 * Shortly after start, asks the Ad Manager's CallUnityAds to show a reward ad.
 */
using UnityEngine;

public class CallInterstatal : MonoBehaviour {
	
	bool interstitialDisplayed = false;
	
	void Start(){
		
		Invoke("ShowInterstitial", 0.25f);
	}
	
	void ShowInterstitial(){
		
		GameObject.Find("Ad Manager").GetComponent<CallUnityAds>().ShowRewardAd();
	}
	
	void Update () {
		
	}
}
