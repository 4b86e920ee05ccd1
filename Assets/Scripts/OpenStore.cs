/*
 * Clicking opens the listing page for the Google or Amazon store depending on ActiveStore; any
 * other store value leaves the click without effect.
 */
using UnityEngine;

public class OpenStore : MonoBehaviour
{
	private Store ActiveStore;
	
	private void OnClick() {
		switch (ActiveStore) {
			case Store.Google:
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.blockops2");
				break;
			case Store.Amazon:
				Application.OpenURL("http://www.amazon.com/Example-Studio-Block/dp/B00H5X02VW/ref=sr_1_1?ie=UTF8&qid=1392748095&sr=8-1&keywords=block+ops+ii");
				break;
			default:
				return;
		}
	}
}
