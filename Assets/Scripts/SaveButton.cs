/*
 * Clicking saves the World object's data, then closes open windows.
 */
using UnityEngine;

public class SaveButton : MonoBehaviour {
	
	void OnClick () {
		GameObject.Find("World").GetComponent<World>().Save();
		UIManager.CloseAll();
	}
}
