/*
 * Clicking respawns the player, then closes the menu and block picker.
 */
using UnityEngine;

public class RespawnButton : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnClick() {
		GameObject.Find("Player").GetComponent<PlayerController>().Respawn();
		UIManager.CloseAll();
	}
}
