/*
 * Multiplayer tests that run the game as host against a MasterServer and a GameServer in the same
 * process, with a raw socket acting as a second player. StartServers starts both servers and
 * points their logs at one list. ShowServerList and Join drive the menus up to a started game.
 * OtherJoins connects the socket and completes the Hello/Welcome exchange. OtherSends then writes
 * Response packets, and OtherGets polls the socket each frame, parses what has arrived and hands
 * out the first packet that matches. Servers must be started before the list is shown, OtherJoins
 * must run before the other two helpers, and Dispose stops whatever was started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The host in multiplayer against the server stand-ins run in-process on their usual ports. "The other
/// player" is a raw TCP client speaking Response's wire form to the game server.
/// </summary>
public class MultiplayerTests : Play, IDisposable
{
    /// <summary>
    /// Set by StartServers; a test that never starts them leaves these null, hence the null checks
    /// in Dispose.
    /// </summary>
    MasterServer master;
    GameServer server;
    /// <summary>
    /// Lines logged by both servers, checked for join and leave messages.
    /// </summary>
    readonly List<string> serverLog = new List<string>();
    Socket other;
    /// <summary>
    /// Bytes received by the other player's socket, handed to Response.Read on each poll.
    /// </summary>
    readonly List<byte> otherBytes = new List<byte>();
    /// <summary>
    /// Parsed packets not yet taken by OtherGets; packets that did not match stay here for later
    /// calls and checks.
    /// </summary>
    readonly List<Response> otherGot = new List<Response>();

    void StartServers(GameType type = GameType.TDM, string map = "Facility", int players = 8)
    {
        // Both servers add to the same list, so their messages are kept in the order they were
        // logged.
        master = new MasterServer { Log = serverLog.Add };
        master.Start();
        server = new GameServer("Test Server", players, map, type) { Log = serverLog.Add };
        server.Start();
    }

    /// <summary>
    /// The class lists IDisposable itself, so the interface maps to this method rather than the
    /// base one it hides; the base cleanup runs first, then the socket closes and the servers stop.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        other?.Close();
        server?.Stop();
        master?.Stop();
    }

    /// <summary>Runs frames until the condition holds (or fails after five seconds).</summary>
    static void WaitFor(Func<bool> condition)
    {
        // The condition is checked once more after the loop, so one that is still false fails the
        // test there.
        for (int i = 0; i < 300 && !condition(); i++) Host.Wait(0);
        Assert.True(condition());
    }

    static GameObject[] Widgets { get { return Scene.Active.Where(g => g.name == "Server Widget(Clone)").ToArray(); } }
    static string Label(GameObject widget, string name) { return widget.transform.Find(name).GetComponent<UILabel>().text; }

    void ShowServerList(int servers = 1)
    {
        Start("Server List");
        // Defaults to one widget, the in-process server's own.
        WaitFor(() => Widgets.Length == servers);
    }

    /// <summary>Joins the stand-in's server from Server List, as the player would.</summary>
    void Join(GameType type = GameType.TDM, string map = "Facility")
    {
        StartServers(type, map);
        ShowServerList();
        Do("click \"Server Grid/Server Widget(Clone)/Connect Button\"");
        // World is found again on each check, because the scene change creates new objects; the
        // game counts as joined only once its block cache exists and has started.
        WaitFor(() => Level == "Game Scene" && Find<World>("World").Cache != null && Find<World>("World").Cache.Started);
    }

    NetworkManager Network { get { return Find<NetworkManager>("Network Manager"); } }
    static GameObject Player { get { return GameObject.Find("Player"); } }
    static RemotePlayer Remote { get { return Find<RemotePlayer>("Remote Player(Clone)"); } }

    /// <summary>The other player joins (handle 2, on Blue in a team game) and the host sees it.</summary>
    void OtherJoins()
    {
        other = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // The game server listens on 5002, the master on 5001.
        other.Connect("127.0.0.1", 5002);
        OtherSends(PacketID.Hello, "Other;");
        // The Welcome gives the new player's handle, 2, and the map.
        Assert.Equal("2;Facility;", OtherGets(PacketID.Welcome).Body);
        WaitFor(() => GameObject.Find("Remote Player(Clone)") != null);
    }

    void OtherSends(PacketID id, string body)
    {
        other.Send(new Response(id, body).ToBytes());
    }

    /// <summary>Runs frames until the other player has received a packet of that id that matches.</summary>
    Response OtherGets(PacketID id, Func<string[], bool> matches = null)
    {
        // Bodies are split on ';', so a body such as "1;2;" gives "1", "2" and a trailing empty
        // string.
        Func<Response> find = () => otherGot.FirstOrDefault(r => r.PacketID == id && (matches == null || matches(r.Body.Split(';'))));
        WaitFor(() =>
        {
            byte[] buffer = new byte[4096];
            while (other.Available > 0) otherBytes.AddRange(buffer.Take(other.Receive(buffer)));
            otherGot.AddRange(Response.Read(otherBytes));
            return find() != null;
        });
        Response found = find();
        // The found packet is removed so that a later call for the same id waits for a new one.
        otherGot.Remove(found);
        return found;
    }

    /// <summary>Registers one more server with the master through a raw socket, as a game server would.</summary>
    Socket Register(string entry)
    {
        Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        s.Connect("127.0.0.1", 5001);
        // The underscores only reserve the first and last bytes, which are then set to the
        // register and get-servers ids, so one send does both.
        byte[] bytes = Encoding.ASCII.GetBytes("_" + entry + "_");
        bytes[0] = (byte)MasterPacketID.RegisterServer;
        bytes[bytes.Length - 1] = (byte)MasterPacketID.GetServers;
        s.Send(bytes);
        // The master answers in order, so the list that comes back holds the entry.
        s.Receive(new byte[4096]);
        return s;
    }

    [Fact]
    public void ServerListShowsTheStandInsServer()
    {
        StartServers(GameType.FFA, "City", 6);
        ShowServerList();
        GameObject widget = Widgets[0];
        Assert.Equal("Test Server", Label(widget, "Name"));
        Assert.Equal("127.0.0.1", Label(widget, "IP Address"));
        // No players yet out of the 6 allowed.
        Assert.Equal("0/6", Label(widget, "Players"));
        Assert.Equal("City", Label(widget, "Map"));
        Assert.Equal("FFA", Label(widget, "Game Type"));
        Assert.Equal("127.0.0.1", widget.transform.Find("Connect Button").GetComponent<ConnectButton>().IPAddress);
    }

    [Fact]
    public void AFullServerHasNoConnectButtonAndAnUnknownMapIsNotListed()
    {
        StartServers();
        using Socket full = Register("127.0.0.1;Full Server;8;8;City;1");
        using Socket unknown = Register("127.0.0.1;Moon Server;0;8;Moon;0");
        ShowServerList(2);
        // A short extra wait, so that a widget for the Moon server added late would still be
        // caught.
        Host.Wait(0.2f);
        Assert.Equal(new[] { "Full Server", "Test Server" }, Widgets.Select(w => Label(w, "Name")).OrderBy(n => n));
        Assert.False(Widgets.Single(w => Label(w, "Name") == "Full Server").transform.Find("Connect Button").gameObject.activeSelf);
        Assert.True(Widgets.Single(w => Label(w, "Name") == "Test Server").transform.Find("Connect Button").gameObject.activeSelf);
    }

    [Fact]
    public void QuitServerListClosesTheMasterConnectionAndGoesToMainMenu()
    {
        StartServers();
        ShowServerList();
        Do("click \"Quit Server List\"");
        Assert.Equal("Main Menu", Level);
        Assert.Contains("Disconnected", Output.ToString());
        // Still on Main Menu after half a second, so no later scene change follows the disconnect.
        Host.Wait(0.5f);
        Assert.Equal("Main Menu", Level);
    }

    [Fact]
    public void ConnectJoinsTheServerAndLoadsItsLevelAndALostConnectionShowsConnectionLost()
    {
        Join(GameType.FFA, "City");
        // Leaving Server List disconnects from the master, as in the quit test.
        Assert.Contains("Disconnected", Output.ToString());
        Assert.False(NetworkManager.IsSingleplayer);
        Assert.Equal(GameType.FFA, NetworkManager.CurrentGameType);
        // The host takes handle 1, and in a free-for-all its team stays Unset.
        Assert.Contains("Player 1 'Tester' joined, team Unset", serverLog);
        Assert.Equal("City", BlockCache.LevelName);
        Assert.Contains(Find<World>("World").Cache.SpawnPoints, s => s.Position.x == Player.transform.position.x && s.Position.z == Player.transform.position.z);
        Do("click \"Toggle Menu\"");
        // A free-for-all has no team to change.
        Assert.Null(GameObject.Find("Change Team"));
        server.Stop();
        WaitFor(() => Level == "Connection Lost");
    }

    [Fact]
    public void EachSeesTheOtherJoinMoveShootAndLeave()
    {
        Join();
        // In a team game the first player goes to Red and the second to Blue.
        Assert.Equal(Team.Red, Network.Team);
        Assert.Contains(Find<World>("World").Cache.SpawnPoints, s => s.Team == Team.Red && s.Position.x == Player.transform.position.x);
        OtherJoins();
        Assert.Equal("Other", Remote.PlayerName);
        Assert.Equal(2, Remote.Handle);
        Assert.Equal(Team.Blue, Remote.Team);
        // On a join the host sends its weapon, as handle;weapon.
        Assert.Equal("1;" + (int)Player.GetComponent<WeaponsManager>().SelectedWeapon + ";", OtherGets(PacketID.SetWeapon).Body);

        // The body is x;y;z;x-angle;y-angle;z-angle; the remote shows y 3 for the 3.2 that was
        // sent.
        OtherSends(PacketID.UpdatePos, "10.5;3.2;20.5;0;90;0;");
        WaitFor(() => Remote.transform.position == new Vector3(10.5f, 3, 20.5f));
        Assert.Equal(90, Remote.Model.transform.rotation.eulerAngles.y, 3);
        float y = Player.transform.position.y;
        Do("key Tab", "hold Space", "wait 0.5", "release Space");
        // After a jump, the host sends a position from handle 1 that is more than 1 above where it
        // started.
        OtherGets(PacketID.UpdatePos, pos => pos[0] == "1" && float.Parse(pos[2]) > y + 1);

        OtherSends(PacketID.SetWeapon, (int)Weapon.Shotgun + ";");
        OtherSends(PacketID.Shoot, string.Empty);
        // The weapon and the shot arrive in order, so the remote fires with the Shotgun.
        WaitFor(() => Remote.Model.GetComponent<Animation>().IsPlaying("fire"));
        Assert.Equal(Weapon.Shotgun, Remote.SelectedWeapon);
        Do("touch \"Button Shoot\" 0.4");
        // The host's shot is sent to the other player with just its handle.
        Assert.Equal("1;", OtherGets(PacketID.Shoot).Body);

        other.Close();
        WaitFor(() => GameObject.Find("Remote Player(Clone)") == null);
    }

    [Fact]
    public void EachSeesTheOtherChangeBlocksAndTeamAndQuitLeavesTheServer()
    {
        Join();
        OtherJoins();
        World world = Find<World>("World");
        // The cell two along x from the cell the player stands in.
        Vector3 cell = new Vector3(Mathf.Floor(Player.transform.position.x) + 2, Mathf.Floor(Player.transform.position.y), Mathf.Floor(Player.transform.position.z));
        OtherSends(PacketID.SetBlock, string.Format("{0};{1};{2};{3};", cell.x, cell.y, cell.z, (int)BlockType.Glass));
        WaitFor(() => world.GetBlock(cell) == (int)BlockType.Glass);

        // The host's own change shows when the server sends it back.
        Network.SetBlock(cell, (byte)BlockType.Air);
        Assert.Equal((int)BlockType.Glass, world.GetBlock(cell));
        // The echo to the other player carries the host's handle first and block 0, Air, fifth.
        OtherGets(PacketID.SetBlock, b => b[0] == "1" && b[4] == "0");
        WaitFor(() => world.GetBlock(cell) == (int)BlockType.Air);

        Do("click \"Toggle Menu\"", "click \"Change Team\"");
        Assert.Equal(Team.Blue, Network.Team);
        // The team change is sent as handle;team, Blue being 2, and a Respawn follows.
        Assert.Equal("1;2;", OtherGets(PacketID.ChangeTeam).Body);
        OtherGets(PacketID.Respawn);
        // The other player's "1;" makes its team Red.
        OtherSends(PacketID.ChangeTeam, "1;");
        WaitFor(() => Remote.Team == Team.Red);

        Do("click \"Toggle Menu\"", "click \"Quit\"");
        Assert.Equal("Main Menu", Level);
        // Quitting sends a despawn for handle 1, and the server logs the leave.
        Assert.Equal("1;", OtherGets(PacketID.DespawnPlayer).Body);
        Assert.Contains("Player 1 'Tester' left", serverLog);
    }

    [Fact]
    public void AShotInATeamGameDamagesOnlyAPlayerOfTheOtherTeam()
    {
        Join();
        OtherJoins();
        // The remote is placed 2 ahead of the camera along z, so the host's shots hit it.
        Vector3 front = Camera.main.transform.position + Vector3.forward * 2;
        OtherSends(PacketID.UpdatePos, string.Format("{0};{1};{2};0;0;0;", front.x, front.y, front.z));
        WaitFor(() => Remote.transform.position.z == front.z);

        OtherSends(PacketID.ChangeTeam, "1;");
        WaitFor(() => Remote.Team == Team.Red);
        Do("touch \"Button Shoot\" 0.4");
        OtherGets(PacketID.Shoot);
        // Only packets parsed up to the Shoot packet are checked here.
        Assert.DoesNotContain(otherGot, r => r.PacketID == PacketID.DamagePlayer);

        OtherSends(PacketID.ChangeTeam, "2;");
        WaitFor(() => Remote.Team == Team.Blue);
        Do("touch \"Button Shoot\" 0.4");
        float amount = WeaponsManager.GetWeaponDamageAgainstMob(Player.GetComponent<WeaponsManager>().SelectedWeapon);
        // Shooter 1, target 2, and the weapon's damage.
        Assert.Equal("1;2;" + amount + ";", OtherGets(PacketID.DamagePlayer).Body);

        HealthController health = Player.GetComponent<HealthController>();
        // The first packet names handle 3, not the host, so only the second takes 40; the wait
        // expects MaxHealth minus 40, not 80.
        OtherSends(PacketID.DamagePlayer, "3;40;");
        OtherSends(PacketID.DamagePlayer, "1;40;");
        WaitFor(() => health.Health == health.MaxHealth - 40);
        OtherSends(PacketID.DamagePlayer, "1;100;");
        // A further 100 kills the host, which then sends its Death with its handle.
        Assert.Equal("1;", OtherGets(PacketID.Death).Body);
        Assert.True(health.Dead);
    }
}
