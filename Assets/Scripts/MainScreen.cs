using UnityEngine;

public class MainScreen : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// With no stored player name, the name screen loads first.
		if(PlayerPrefs.GetString("Playername") == string.Empty) {
			Application.LoadLevel("Set Name");
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
