using UnityEngine;

public class BackButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Escape steps back: Main Menu and Set Name go to Splash, Splash quits, any other scene
		// goes to Main Menu.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(Application.loadedLevelName == "Main Menu" || Application.loadedLevelName == "Set Name") {
				Application.LoadLevel("Splash");
			} else if(Application.loadedLevelName == "Splash") {
				Application.Quit();
			} else {
				Application.LoadLevel("Main Menu");
			}
		}
	}
}
