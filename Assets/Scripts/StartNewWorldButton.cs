/*
 * Clicking saves the typed world name to PlayerPrefs and loads the game scene.
 */
using UnityEngine;

public class StartNewWorldButton : MonoBehaviour
{
	void OnClick ()
	{
		PlayerPrefs.SetString("WorldName", GameObject.Find("World Name").GetComponent<UIInput>().text);
		Application.LoadLevel("Game Scene");
	}
}
