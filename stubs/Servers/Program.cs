// Stand-in for the game's hosting: runs the master server and one game server that registers with it.
using System;
using System.Threading;

string name = args.Length > 0 ? args[0] : "Stand-in Server";
int max = args.Length > 1 ? int.Parse(args[1]) : 8;
string map = args.Length > 2 ? args[2] : "Facility";
GameType type = args.Length > 3 ? Enum.Parse<GameType>(args[3], true) : GameType.TDM;
if (!Enum.IsDefined(type)) throw new ArgumentException("Unknown game type " + args[3]);

new MasterServer(5001).Start();
new GameServer(name, max, map, type, 5002, "127.0.0.1", 5001).Start();
Thread.Sleep(Timeout.Infinite);
