/*
 * Shows a text label and hides it once three seconds pass since the last ShowMessage call; a new
 * message restarts the timer.
 */
using UnityEngine;

public class HUDMessage : MonoBehaviour {
	
	private UILabel label;
	private System.DateTime lastMessage  = System.DateTime.Now;
	
	// Use this for initialization
	void Start () {
		label = GetComponent<UILabel>();
		label.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(label.enabled) {
			if((System.DateTime.Now - lastMessage).TotalMilliseconds > 3000) {
				label.enabled = false;
			}
		}
	}
	
	public void ShowMessage(string message) {
		label.text = message;
		label.enabled = true;
		lastMessage = System.DateTime.Now;
	}
	
	public void HideMessage() {
		label.enabled = false;
	}
}
