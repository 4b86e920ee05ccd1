/*
 * Clicking leaves the match by loading the Main Menu scene.
 */
using UnityEngine;

public class QuitMatch : MonoBehaviour
{
	void OnClick() {
		Application.LoadLevel("Main Menu");
	}
}
