/*
 * Prefills the name input from PlayerPrefs; clicking saves a non-empty name and opens Main Menu,
 * ignoring empty input.
 */
using UnityEngine;

public class SetName : MonoBehaviour
{
	void Start()
	{
		GameObject.Find("Name Input").GetComponent<UIInput>().text = PlayerPrefs.GetString("Playername");
	}
	
	void OnClick() {
		string name = GameObject.Find("Name Input").GetComponent<UIInput>().text;
		if(name != string.Empty) {
			PlayerPrefs.SetString("Playername", name);
			Application.LoadLevel("Main Menu");
		}
	}
}
