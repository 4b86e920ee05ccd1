using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game in Game Scene: in singleplayer it loads the chosen map and spawns the player; in
/// multiplayer it joins the server chosen in the server list and trades packets with it.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	public const int GAMESERVER_PORT = 5002;

	public static GameType CurrentGameType;
	public static string ServerAddress;

	public Team Team;
	public Queue<Response> ResponseQueue = new Queue<Response>();

	private World world;
	private GameObject player;
	private Socket socket;
	private int handle;
	private bool wasDead;
	private Dictionary<int, RemotePlayer> remotePlayers = new Dictionary<int, RemotePlayer>();

	// Filled by the receive thread, handled in Update.
	private Queue<Response> received = new Queue<Response>();
	private bool connectionLost;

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
		player = GameObject.Find("Player");
		if (IsSingleplayer)
		{
			BlockCache.LevelName = PlayerPrefs.GetString("Map");
			world.Cache.Load();
			SpawnPlayer();
		}
		else
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			ResponseQueue.Enqueue(new Response(PacketID.Hello, PlayerPrefs.GetString("Playername") + ";"));
			new Thread(Receive) { IsBackground = true }.Start();
		}
	}

	void Update()
	{
		// Singleplayer has no server to send to.
		if (IsSingleplayer)
		{
			ResponseQueue.Clear();
			return;
		}
		HealthController health = player.GetComponent<HealthController>();
		if (health.Dead && !wasDead)
		{
			health.Die();
			ResponseQueue.Enqueue(new Response(PacketID.Death, string.Empty));
		}
		wasDead = health.Dead;
		// Packets wait in the queue, Hello first, until the receive thread has connected.
		while (socket.Connected && ResponseQueue.Count > 0)
			socket.Send(ResponseQueue.Dequeue().ToBytes());
		lock (received)
		{
			while (received.Count > 0)
				Handle(received.Dequeue());
			if (connectionLost)
				Application.LoadLevel("Connection Lost");
		}
	}

	/// <summary>
	/// Connects, then queues each packet as it arrives until the connection closes.
	/// </summary>
	private void Receive()
	{
		List<byte> bytes = new List<byte>();
		byte[] buffer = new byte[4096];
		try
		{
			socket.Connect(ServerAddress, GAMESERVER_PORT);
			int count;
			while ((count = socket.Receive(buffer)) > 0)
			{
				bytes.AddRange(new ArraySegment<byte>(buffer, 0, count));
				lock (received)
					foreach (Response response in Response.Read(bytes))
						received.Enqueue(response);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
		lock (received)
			connectionLost = true;
	}

	/// <summary>
	/// Acts on one packet from the server. A packet another player sent begins with its handle.
	/// </summary>
	private void Handle(Response response)
	{
		string[] words = response.Body.Split(';');
		switch (response.PacketID)
		{
			case PacketID.Welcome:
				handle = int.Parse(words[0]);
				BlockCache.LevelName = words[1];
				world.Cache.Load();
				SpawnPlayer();
				InvokeRepeating("SendPosition", 0.2f, 0.2f);
				break;
			case PacketID.SetTeam:
				// The new team's spawn point.
				Team = (Team)int.Parse(words[0]);
				SpawnPlayer();
				break;
			case PacketID.SpawnPlayer:
				RemotePlayer remote = ((GameObject)Instantiate(Resources.Load("Remote Player"))).GetComponent<RemotePlayer>();
				remote.Handle = int.Parse(words[0]);
				remote.PlayerName = words[1];
				remote.Team = (Team)int.Parse(words[2]);
				remotePlayers[remote.Handle] = remote;
				// The newcomer learns which gun this player holds.
				ResponseQueue.Enqueue(new Response(PacketID.SetWeapon, string.Format("{0};", (byte)player.GetComponent<WeaponsManager>().SelectedWeapon)));
				break;
			case PacketID.DespawnPlayer:
				Destroy(Remote(words).gameObject);
				remotePlayers.Remove(int.Parse(words[0]));
				break;
			case PacketID.UpdatePos:
				Remote(words).TargetPosition = ReadVector(words, 1);
				Remote(words).TargetRotation = Quaternion.Euler(ReadVector(words, 4));
				break;
			case PacketID.SetBlock:
				world.SetBlock(ReadVector(words, 1), byte.Parse(words[4]));
				break;
			case PacketID.Shoot:
				Remote(words).Shoot();
				break;
			case PacketID.SetWeapon:
				Remote(words).SetWeapon((Weapon)int.Parse(words[1]));
				break;
			case PacketID.Death:
				Remote(words).Die();
				break;
			case PacketID.Respawn:
				Remote(words).Respawn(ReadVector(words, 1));
				break;
			case PacketID.ChangeTeam:
				Remote(words).Team = (Team)int.Parse(words[1]);
				break;
			case PacketID.DamagePlayer:
				// "sender;target;amount;"
				if (int.Parse(words[1]) == handle)
					player.GetComponent<PlayerController>().TakeDamage(float.Parse(words[2]));
				break;
			case PacketID.Message:
				GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage(response.Body);
				break;
		}
	}

	private RemotePlayer Remote(string[] words)
	{
		return remotePlayers[int.Parse(words[0])];
	}

	private static Vector3 ReadVector(string[] words, int start)
	{
		return new Vector3(float.Parse(words[start]), float.Parse(words[start + 1]), float.Parse(words[start + 2]));
	}

	/// <summary>
	/// Puts the player at a spawn point of its team, with the chunks around it queued.
	/// </summary>
	private void SpawnPlayer()
	{
		player.transform.position = world.Cache.GetSpawnPoint(Team);
		world.LoadChunksAroundPlayer();
	}

	/// <summary>
	/// Queues the player's position and where it looks, a few times a second.
	/// </summary>
	private void SendPosition()
	{
		Vector3 position = player.transform.position;
		Vector3 rotation = Camera.main.transform.rotation.eulerAngles;
		ResponseQueue.Enqueue(new Response(PacketID.UpdatePos, string.Format("{0};{1};{2};{3};{4};{5};", position.x, position.y, position.z, rotation.x, rotation.y, rotation.z)));
	}

	/// <summary>
	/// In multiplayer the block changes when the server sends the SetBlock back.
	/// </summary>
	public void SetBlock(Vector3 loc, byte blockType)
	{
		ResponseQueue.Enqueue(new Response(PacketID.SetBlock, string.Format("{0};{1};{2};{3};", loc.x, loc.y, loc.z, blockType)));
	}

	void OnDestroy()
	{
		OnApplicationQuit();
	}

	void OnApplicationQuit()
	{
		if (socket != null)
			socket.Close();
	}
}
