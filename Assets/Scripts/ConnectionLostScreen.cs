/*
 * Shows this screen for two seconds, then returns to the Server List.
 */
using UnityEngine;

public class ConnectionLostScreen : MonoBehaviour {
	
	void Start(){
		Invoke("ContinueScene", 2);
	}
	
	void ContinueScene(){
		Application.LoadLevel("Server List");
	}
}
