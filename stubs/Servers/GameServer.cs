// Stand-in for the game's game server: joins players, gives them handles and teams, and relays their packets.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
	class Player { public int Handle; public string Name; public Team Team; public Socket Socket; }

	public Action<string> Log = Console.WriteLine;
	readonly string name, map, masterHost;
	readonly int maxPlayers, port, masterPort;
	readonly GameType gameType;
	readonly List<Player> players = new List<Player>();
	readonly List<Socket> sockets = new List<Socket>();
	TcpListener listener;
	Socket master;
	int nextHandle = 1;

	public GameServer(string name, int maxPlayers, string map, GameType gameType, int port = 5002, string masterHost = "127.0.0.1", int masterPort = 5001)
	{
		this.name = name; this.maxPlayers = maxPlayers; this.map = map; this.gameType = gameType;
		this.port = port; this.masterHost = masterHost; this.masterPort = masterPort;
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Log("Game server '" + name + "' listening on 127.0.0.1:" + port);
		try {
			master = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			master.Connect(IPAddress.Parse(masterHost), masterPort);
		} catch (Exception e) { Log("Master server unreachable: " + e.Message); }
		lock (players) Register();
		new Thread(() => {
			try {
				while (true) {
					Socket s = listener.AcceptSocket();
					lock (players) sockets.Add(s);
					new Thread(() => Serve(s)) { IsBackground = true }.Start();
				}
			} catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Stop();
		lock (players) {
			master?.Close();
			foreach (Socket s in sockets) s.Close();
		}
	}

	// Called with the lock held.
	void Register()
	{
		string text = "127.0.0.1;" + name + ";" + players.Count + ";" + maxPlayers + ";" + map + ";" + (int)gameType;
		try {
			byte[] bytes = Encoding.ASCII.GetBytes("_" + text);
			bytes[0] = (byte)MasterPacketID.RegisterServer;
			master.Send(bytes);
		} catch (Exception) { }
	}

	static void Send(Player p, PacketID id, string body)
	{
		try { p.Socket.Send(new Response(id, body).ToBytes()); } catch (Exception) { }
	}

	void Serve(Socket s)
	{
		Player me = null;
		List<byte> received = new List<byte>();
		byte[] buffer = new byte[4096];
		try {
			int n;
			while ((n = s.Receive(buffer)) > 0) {
				received.AddRange(new ArraySegment<byte>(buffer, 0, n));
				foreach (Response r in Response.Read(received)) {
					lock (players) {
						if (me == null) {
							if (r.PacketID == PacketID.Hello) me = Join(s, r.Body.Split(';')[0]);
							continue;
						}
						if (r.PacketID == PacketID.ChangeTeam && int.TryParse(r.Body.Split(';')[0], out int team))
							me.Team = (Team)team;
						foreach (Player p in players)
							if (p != me || r.PacketID == PacketID.SetBlock)
								Send(p, r.PacketID, me.Handle + ";" + r.Body);
					}
				}
			}
		} catch (Exception) { }
		s.Close();
		lock (players) {
			sockets.Remove(s);
			if (me == null || !players.Remove(me)) return;
			Log("Player " + me.Handle + " '" + me.Name + "' left");
			foreach (Player p in players) Send(p, PacketID.DespawnPlayer, me.Handle + ";");
			Register();
		}
	}

	// Called with the lock held.
	Player Join(Socket s, string playerName)
	{
		Player me = new Player { Handle = nextHandle++, Name = playerName, Socket = s, Team = Team.Unset };
		if (gameType == GameType.TDM || gameType == GameType.CTF)
			me.Team = me.Handle % 2 == 1 ? Team.Red : Team.Blue;
		Log("Player " + me.Handle + " '" + me.Name + "' joined, team " + me.Team);
		Send(me, PacketID.Welcome, me.Handle + ";" + map + ";");
		Send(me, PacketID.SetTeam, (int)me.Team + ";");
		foreach (Player p in players) {
			Send(me, PacketID.SpawnPlayer, p.Handle + ";" + p.Name + ";" + (int)p.Team + ";");
			Send(p, PacketID.SpawnPlayer, me.Handle + ";" + me.Name + ";" + (int)me.Team + ";");
		}
		players.Add(me);
		Register();
		return me;
	}
}
