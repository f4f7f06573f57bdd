// Stands in for the content web service: command line of ContentServer.Server.
// dotnet run --project stubs/ContentServer -- [--port 8077] [--data DIR]
using System;
using System.Threading;

namespace ContentServer
{
	/// <summary>
	/// Starts the server with the given port and data folder, then waits for Ctrl+C or exit.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8077;
			string data = Server.SampleDataDir;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
				else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else { Console.Error.WriteLine("usage: ContentServer [--port N] [--data DIR]"); return 2; }
			}

			var server = new Server(data) { Log = Console.Out };
			server.Start(port);
			Console.WriteLine("ContentServer: data " + server.DataDir + "; proxy http://127.0.0.1:" + server.Port + "/");

			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			done.Wait();
			server.Stop();
			return 0;
		}
	}
}
