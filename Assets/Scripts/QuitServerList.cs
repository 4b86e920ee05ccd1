/*
 * Clicking disconnects the server list before returning to the Main Menu.
 */
using UnityEngine;

public class QuitServerList : MonoBehaviour
{
	void OnClick() {
		GameObject.Find("Server List").GetComponent<ServerList>().Disconnect();
		Application.LoadLevel("Main Menu");
	}
}
