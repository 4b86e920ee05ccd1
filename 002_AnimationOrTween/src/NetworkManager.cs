using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game in Game Scene and carries what the player does to the game server.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	public static GameType CurrentGameType;

	public Team Team;
	public Queue<Response> ResponseQueue = new Queue<Response>();

	/// <summary>
	/// True when the player chose a map rather than a server.
	/// </summary>
	public static bool IsSingleplayer
	{
		get { return PlayerPrefs.GetInt("Singleplayer") == 1; }
	}

	public void SetBlock(Vector3 loc, byte blockType)
	{
	}
}
