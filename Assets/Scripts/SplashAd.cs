/*
 * Ad splash screen: OpenAd opens the URL for the static ActiveStore, then loads NextSceneName,
 * which defaults to Main Menu; holding Escape reloads Splash.
 */
using UnityEngine;

public class SplashAd : MonoBehaviour
{
	public static Store ActiveStore;
	
	public string GoogleURL;
	public string AmazonURL;
	public string IOSURL;
	public static string NextSceneName = "Main Menu";

	// Use this for initialization
	void Start ()
	{
	
	}
	
	void Update()
	{
		if(Input.GetKey(KeyCode.Escape)) {
			Application.LoadLevel("Splash");
		}
	}
	
	public void NextScene() {
		Application.LoadLevel(SplashAd.NextSceneName);
	}
	
	public void OpenAd() {
		switch (ActiveStore) {
			case Store.Google:
				Application.OpenURL(GoogleURL);
				break;
			case Store.Amazon:
				Application.OpenURL(AmazonURL);
				break;
			case Store.IOS:
				Application.OpenURL(IOSURL);
				break;
			// Any unlisted store value falls back to the iOS URL.
			default:
				Application.OpenURL(IOSURL);
				break;
		}
		NextScene();
	}
}
