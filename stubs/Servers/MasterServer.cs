// Stand-in for the game's master server: keeps the game servers that registered and lists them for ServerList.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class MasterServer
{
	public Action<string> Log = Console.WriteLine;
	readonly int port;
	TcpListener listener;
	readonly Dictionary<Socket, string> servers = new Dictionary<Socket, string>();

	public MasterServer(int port = 5001)
	{
		this.port = port;
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Log("Master server listening on 127.0.0.1:" + port);
		new Thread(() => {
			try {
				while (true) {
					Socket s = listener.AcceptSocket();
					lock (servers) servers[s] = null;
					new Thread(() => Serve(s)) { IsBackground = true }.Start();
				}
			} catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Stop();
		lock (servers)
			foreach (Socket s in servers.Keys) s.Close();
	}

	// Messages are not length-framed: an id byte (0 or 1) then ASCII text, which never holds bytes 0 or 1.
	void Serve(Socket s)
	{
		byte[] buffer = new byte[4096];
		try {
			int n;
			while ((n = s.Receive(buffer)) > 0) {
				for (int i = 0; i < n; ) {
					int end = i + 1;
					while (end < n && buffer[end] >= 2) end++;
					string body = Encoding.ASCII.GetString(buffer, i + 1, end - i - 1);
					if (buffer[i] == (byte)MasterPacketID.RegisterServer) {
						lock (servers) servers[s] = body;
						Log("Master: registered " + body);
					} else if (buffer[i] == (byte)MasterPacketID.GetServers) {
						string list;
						lock (servers) list = string.Join("|", new List<string>(servers.Values).FindAll(v => v != null));
						byte[] reply = Encoding.ASCII.GetBytes("_" + list);
						reply[0] = (byte)MasterPacketID.GetServers;
						s.Send(reply);
					}
					i = end;
				}
			}
		} catch (Exception) { }
		s.Close();
		string was;
		lock (servers) { servers.TryGetValue(s, out was); servers.Remove(s); }
		if (was != null) Log("Master: dropped " + was);
	}
}
