/*
 * Clicking saves this sensitivity level as an int, then opens Main Menu.
 */
using UnityEngine;

public class SetSensitivity : MonoBehaviour
{
	public Sensitivity Sensitivity;
	
	private void OnClick() {
		PlayerPrefs.SetInt("Sensitivity", (int)Sensitivity);
		Application.LoadLevel("Main Menu");
	}
}
