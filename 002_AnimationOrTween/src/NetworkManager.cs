using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game in Game Scene: in singleplayer it loads the chosen map and spawns the player.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	public static GameType CurrentGameType;

	public Team Team;
	public Queue<Response> ResponseQueue = new Queue<Response>();

	private World world;

	/// <summary>
	/// True when the player chose a map rather than a server.
	/// </summary>
	public static bool IsSingleplayer
	{
		get { return PlayerPrefs.GetInt("Singleplayer") == 1; }
	}

	void Start()
	{
		world = GameObject.Find("World").GetComponent<World>();
		if (IsSingleplayer)
		{
			BlockCache.LevelName = PlayerPrefs.GetString("Map");
			world.Cache.Load();
			SpawnPlayer();
		}
	}

	void Update()
	{
		// Singleplayer has no server to send to.
		if (IsSingleplayer)
			ResponseQueue.Clear();
	}

	/// <summary>
	/// Puts the player at a spawn point of its team, with the chunks around it queued.
	/// </summary>
	private void SpawnPlayer()
	{
		GameObject.Find("Player").transform.position = world.Cache.GetSpawnPoint(Team);
		world.LoadChunksAroundPlayer();
	}

	public void SetBlock(Vector3 loc, byte blockType)
	{
	}
}
