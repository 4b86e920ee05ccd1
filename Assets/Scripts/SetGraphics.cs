/*
 * Clicking saves this quality level as an int, then opens Main Menu.
 */
using UnityEngine;

public class SetGraphics : MonoBehaviour
{
	public GraphicsQuality Quality;
	
	private void OnClick() {
		PlayerPrefs.SetInt("Quality", (int)Quality);
		Application.LoadLevel("Main Menu");
	}
}
