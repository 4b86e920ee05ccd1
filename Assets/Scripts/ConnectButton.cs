using UnityEngine;

/// <summary>
/// The Connect button of one server in the server list; ServerList sets its address and game type.
/// </summary>
public class ConnectButton : MonoBehaviour
{
	public string IPAddress;
	public GameType GameType;

	/// <summary>
	/// Joins this server: NetworkManager connects to it when Game Scene starts in multiplayer.
	/// </summary>
	void OnClick()
	{
		NetworkManager.CurrentGameType = GameType;
		NetworkManager.ServerAddress = IPAddress;
		GameObject.Find("Server List").GetComponent<ServerList>().Disconnect();
		Application.LoadLevel("Game Scene");
	}
}
