// Stand-in for the Android device: it does the host's part. It starts the app's launcher activity
// ([Activity(MainLauncher = true)]), runs the UI looper on the main thread, and is the screen and
// touch: it reads commands from standard input, one a line, and prints what they show. After each
// command it prints a line "$".
//   dotnet run --project stubs/Device -- [--data DIR] [--locale fr-FR] [--package NAME]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Device
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = "device-data", locale = "fr-FR", package = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else if (args[i] == "--locale" && i + 1 < args.Length) locale = args[++i];
				else if (args[i] == "--package" && i + 1 < args.Length) package = args[++i];
				else { Console.Error.WriteLine("usage: Device [--data DIR] [--locale fr-FR] [--package NAME]"); return 2; }
			}
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo(locale);
			Host.AppDir = FindAppDir();
			Host.DataDir = Path.GetFullPath(data);
			Host.PackageName = package ?? (string)XDocument.Load(Path.Combine(Host.AppDir, "Properties", "AndroidManifest.xml")).Root.Attribute("package");
			Host.ResourceType = typeof(telverio.Resource);

			Type launcher = typeof(telverio.Resource).Assembly.GetTypes().First(t => {
				var a = t.GetCustomAttribute<ActivityAttribute>();
				return a != null && a.MainLauncher;
			});
			var screen = new Screen();
			new Handler(Looper.MainLooper).Post(() => Host.Launch(launcher));
			var reader = new Thread(() => ReadCommands(screen)) { IsBackground = true };
			reader.Start();
			Looper.Loop();
			// The app's own threads (downloads) never end by themselves: the device stops them.
			Environment.Exit(0);
			return 0;
		}

		private static void ReadCommands(Screen screen)
		{
			Console.WriteLine("$");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
					continue;
				string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				string command = parts[0];
				if (command == "wait")
				{
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], CultureInfo.InvariantCulture)));
					OnUiThread(() => {});
				}
				else
				{
					Settle();
					OnUiThread(() => screen.Run(command, parts.Skip(1).ToArray(), line));
				}
				Settle();
				Console.WriteLine("$");
				if (command == "quit")
					break;
			}
			OnUiThread(() => Host.Quit());
			Looper.MainLooper.Quit();
		}

		/// <summary>Lets the UI thread run the work posted so far, and the work that this work posts.</summary>
		private static void Settle()
		{
			for (int i = 0; i < 100 && Looper.MainLooper.PendingCount > 0; i++)
				OnUiThread(() => {});
		}

		/// <summary>Runs the action on the UI thread, after the work already posted, and waits for it.</summary>
		private static void OnUiThread(Action action)
		{
			using (var done = new ManualResetEventSlim())
			{
				new Handler(Looper.MainLooper).Post(() => { try { action(); } finally { done.Set(); } });
				done.Wait();
			}
		}

		private static string FindAppDir()
		{
			string dir = AppContext.BaseDirectory;
			while (dir != null && !Directory.Exists(Path.Combine(dir, "001_telverio")))
				dir = Path.GetDirectoryName(dir);
			if (dir == null)
				throw new DirectoryNotFoundException("001_telverio not found above " + AppContext.BaseDirectory);
			return Path.Combine(dir, "001_telverio");
		}
	}
}
