// Stand-in for the game's login ("policy") and game servers: the console program. It listens on 127.0.0.1 at
// the ports in Resources/Setting, or at the ports given on its command line, until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		// Usage: GameServer [loginPort gamePort]   (0 = a free port)
		public static int Main(string[] args)
		{
			int loginPort, gamePort;
			if (args.Length >= 2)
			{
				if (!int.TryParse(args[0], out loginPort) || !int.TryParse(args[1], out gamePort))
				{
					Console.Error.WriteLine("usage: GameServer [loginPort gamePort]");
					return 2;
				}
			}
			else
			{
				Answers.ReadPorts(out loginPort, out gamePort);
				if (loginPort == 0)
					Console.Error.WriteLine("Resources/Setting names no PolicyServerSetting/ServerPort; using a free port");
			}

			var server = new StandInServer();
			server.Log = Console.WriteLine;
			server.Start(loginPort, gamePort);
			Console.WriteLine("Stand-in servers on 127.0.0.1: login " + server.LoginPort + ", game " + server.GamePort);

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
