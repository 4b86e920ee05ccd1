/*
 * Clicking records singleplayer mode and this map in PlayerPrefs, shows the loading label and
 * loads the game scene.
 */
using UnityEngine;

public class SelectMapButton : MonoBehaviour
{
	public string Map;
	
	private void OnClick() {
		PlayerPrefs.SetInt("Singleplayer", 1);
		PlayerPrefs.SetString("Map", Map);
		GameObject.Find("Loading").GetComponent<UILabel>().enabled = true;
		Application.LoadLevel("Game Scene");
	}
}
