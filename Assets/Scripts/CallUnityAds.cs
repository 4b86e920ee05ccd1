using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The Ad Manager: shows Unity Ads videos when asked.
/// </summary>
public class CallUnityAds : MonoBehaviour
{
	public void ShowAd()
	{
		Advertisement.Show();
	}

	public void ShowRewardAd()
	{
		Advertisement.Show("rewardedVideoZone");
	}
}
