using UnityEngine;

/// <summary>
/// The Connect button of one server in the server list; ServerList sets its address and game type.
/// </summary>
public class ConnectButton : MonoBehaviour
{
	public string IPAddress;
	public GameType GameType;
}
