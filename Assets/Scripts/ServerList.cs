/*
 * Fetches the game server list from a master server over TCP and fills a scrollable grid with one
 * widget per server. Start creates the shared static socket and starts two threads: one retries
 * the connection every second, the other re-requests the list every five seconds until a reply
 * arrives. Replies arrive on an async receive loop off the main thread, so every Unity call is
 * wrapped in an action and run from Update. Disconnect, also called on quit, closes the socket and
 * clears runThread to stop both loops.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System;
using System.Collections.Generic;


public class ServerList : MonoBehaviour {

	/// <summary>
	/// Read once when the class is first used; the environment variable, when set, replaces the
	/// built-in fallback.
	/// </summary>
	private static string MASTERSERVER_IP = Environment.GetEnvironmentVariable("MASTERSERVER_IP") ?? "203.0.113.10";

    private static Socket _masterServerSocket;
	
	
	/// <summary>
	/// Shared by every receive; OnReceive copies the bytes out before the next BeginReceive reuses
	/// it.
	/// </summary>
	private byte[] buffer = new byte[1024];
	private int attempts = 0;
	private Thread connectThread;
	
	public bool Connected = false;
	
	public GameObject ServerWidget;
	public GameObject ServerGrid;
	public UIDraggablePanel DraggablePanel;
	
	private bool gotServers = false;
	
	private bool runThread = true;
	
	void Start () {
		// Create socket
        _masterServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		PlayerPrefs.SetInt("Singleplayer", 0);
		// start connection thread
		this.connectThread = new Thread(new ThreadStart(this.ConnectAttempt));
		this.connectThread.Start();
		
		// Fetch new servers every 5 seconds
		Thread pollThread = new Thread(new ThreadStart(this.PollForServers));
		pollThread.Start();
	}
	
	private void PollForServers() {
		// Sleeps first, so the first poll comes five seconds after Start.
		while(this.runThread && !this.gotServers) {
			Thread.Sleep(5000);
			if(!this.gotServers) {
				this.SendResponse(MasterPacketID.GetServers, string.Empty);
				Debug.Log("Polling for servers");
			}
		}
	}
	
	
	private Queue<Action> actionQueue = new Queue<Action>();
	/// <summary>
	/// Runs at most one queued action per frame, so a reply listing 10 servers takes 11 frames to
	/// show in full: one for the found message and one per widget. The lock matches
	/// QueueOnMainThread, which the receive thread calls.
	/// </summary>
	void Update() {
		lock(this.actionQueue) {
			if(this.actionQueue.Count > 0)
				this.actionQueue.Dequeue()();
		}
	}
	
	private void ConnectAttempt() {
		// After a successful connect, the loop still sleeps one second before it sees Connected
		// and exits; a failed attempt is logged and tried again.
		while(!this.Connected && this.runThread) {
			Debug.Log("Master server connect attempt: " + this.attempts);
			try {
				this.attempts++; // lol
				
				_masterServerSocket.Connect(IPAddress.Parse(MASTERSERVER_IP), 5001);
				this.Connected = true;
				Debug.Log("Connected to master server");
				
				this.BeginReceive();
				
				// Grab servers
				this.SendResponse(MasterPacketID.GetServers, string.Empty);
				
			} catch (Exception ex) {
				Debug.Log(ex.ToString());
			}
			
			Thread.Sleep(1000);
		}
	}
	
	private void BeginReceive() {
		// OnReceive runs on a thread-pool thread when data arrives, and it calls BeginReceive
		// again to keep the loop going.
		_masterServerSocket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, OnReceive, this);

	}
	
	private void OnReceive(IAsyncResult result) {
		if(result.IsCompleted) {
			int received = 0;
			try {
				// If EndReceive throws, received stays 0 and the receive loop ends.
				received = _masterServerSocket.EndReceive(result);
			} catch(Exception ex) {
				// Disconnect closed the socket.
				Debug.Log(ex.Message);
			}
			if(received > 0) {
				byte[] data = new byte[received];
				Array.Copy(buffer, 0, data, 0, received);
				
				// The first byte is the packet id and the rest is ASCII text; received > 0
				// guarantees that the byte exists.
				MasterPacketID header = (MasterPacketID) data[0];
				switch(header) {
					case MasterPacketID.GetServers:
					
					    // Servers are separated by '|', and each holds
					    // ip;name;players;maxPlayers;map;gameType as fields 0 to 5.
					    string[] servers = GetBodyText(data).Split('|');
					
						// Split always returns at least one element, so any GetServers reply, even
						// an empty one, sets gotServers and ends the polling.
						if(servers.Length > 0) {
							QueueOnMainThread(delegate() {	
								Debug.Log("Found " + servers.Length + " servers");
								
							 	this.gotServers = true;
							});
						}
						
						// Create a widget for each server
						foreach(string server in servers) {
							string[] vals = server.Split(';');
							// Entries with fewer than six fields, or with a map not in World.Maps,
							// are skipped.
							if(vals.Length >= 6 && IsMapLegit(vals[4])) {
								// Copied into locals declared inside the loop, so each queued
								// delegate keeps its own server's values.
								string ipAddress = vals[0];
								string name = vals[1];
								int players = int.Parse(vals[2]);
								int maxPlayers = int.Parse(vals[3]);
								string map = vals[4];
								GameType gameType = (GameType) int.Parse(vals[5]);
								
								
								QueueOnMainThread(delegate() {	
									// Hide the "Searching" label
									GameObject.Find("Searching").GetComponent<UILabel>().enabled = false;
									
									GameObject clone = (GameObject) Instantiate(this.ServerWidget, this.ServerGrid.transform.position, Quaternion.identity);
									clone.transform.parent = this.ServerGrid.transform;
									clone.transform.localScale = new Vector3(1,1,1);
									
									clone.transform.Find("Name").gameObject.GetComponent<UILabel>().text = name;
									clone.transform.Find("IP Address").gameObject.GetComponent<UILabel>().text = ipAddress;
									clone.transform.Find("Players").gameObject.GetComponent<UILabel>().text = string.Format("{0}/{1}", players, maxPlayers);
									clone.transform.Find("Map").gameObject.GetComponent<UILabel>().text = map;
									clone.transform.Find("Game Type").gameObject.GetComponent<UILabel>().text = gameType.ToString();
									
									// A full server gets no connect target, and its connect button
									// is hidden.
									if(players < maxPlayers) {
										clone.transform.Find("Connect Button").gameObject.GetComponent<ConnectButton>().IPAddress = ipAddress;
										clone.transform.Find("Connect Button").gameObject.GetComponent<ConnectButton>().GameType = gameType;
									} else { 
										clone.transform.Find("Connect Button").gameObject.SetActive(false);
									}
									
									clone.transform.Find("Map Image").gameObject.GetComponent<UISprite>().spriteName = "Map Image - " + map;
									
									clone.GetComponent<UIDragPanelContents>().draggablePanel = this.DraggablePanel;
									
									// Lays the grid out again after each widget is added.
									this.ServerGrid.GetComponent<UIGrid>().Reposition();
								});
							}
						}
						break;
				}
				
				// Begin the loop again; a closed connection (0 bytes) ends it
				this.BeginReceive();
			}
		}
	}
	
	/// <summary>
	/// Exact, case-sensitive match against World.Maps.
	/// </summary>
	private bool IsMapLegit(string map) {
		for(int i = 0; i < World.Maps.Length; i++) {
			if(World.Maps[i] == map)
				return true;
		}
		return false;
	}
	
	private static string GetBodyText (byte[] data) {
        byte[] body = new byte[data.Length - 1];
        Array.Copy(data, 1, body, 0, body.Length);
		
        return System.Text.Encoding.ASCII.GetString(body);
    }
	
	/// <summary>
	/// Queues a method to be executed from the main thread.
	/// </summary>
	/// <param name='a'>
	/// A method.
	/// </param>
	public void QueueOnMainThread(Action a) {
		lock(actionQueue) actionQueue.Enqueue(a);
	}
	
	/// <summary>
	/// Frames a packet as one id byte followed by the ASCII body, with no length field; GetServers
	/// with an empty body is a single byte.
	/// </summary>
	public void SendResponse(MasterPacketID packetId, string response) {
		// 1 byte packetId
		byte[] idData = new byte[] { (byte) packetId };
		
		// Message body
		byte[] respData = System.Text.Encoding.ASCII.GetBytes(response);
		
		byte[] full = new byte[idData.Length + respData.Length];
		
		Array.Copy(idData, full, idData.Length);
		Array.Copy(respData, 0, full, idData.Length, respData.Length);
		SendBytes(full);
	}
	
	public void SendBytes(byte[] buffer) {
		try {
			// Only a SocketException is caught and logged, and the send is not retried.
			_masterServerSocket.Send(buffer);
		} catch(SocketException ex) {
			// ignore
			Debug.Log(ex.Message);
		}
	}
	
	void OnApplicationQuit() {
		this.Disconnect();
	}

	public void Disconnect () {
		try {
            // Shuts down, then reads until the peer closes (Receive returns 0) or reading throws,
            // then closes; any failure is only logged, and the flags below are still cleared.
            _masterServerSocket.Shutdown(SocketShutdown.Both);

            int received = 0;
            try
            {
                while ((received = _masterServerSocket.Receive(buffer)) > 0)
                {
                }
            }
            catch
            {
            }
            finally
            {
                _masterServerSocket.Close();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }

        Debug.Log("Disconnected");
        // Clearing runThread stops ConnectAttempt and PollForServers once their current sleep
        // ends.
        this.runThread = false;
		this.Connected = false;
	}
}
