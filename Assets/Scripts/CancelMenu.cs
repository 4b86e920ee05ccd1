/*
 * Clicking closes the menu, block picker and weapon pickup button.
 */
using UnityEngine;

public class CancelMenu : MonoBehaviour {
	
	private void OnClick () {
		UIManager.CloseAll();
	}
}
