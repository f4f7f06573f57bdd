using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using telverio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telverio.Tests
{
	/// <summary>
	/// The device's part for the app's own classes: the content server on a copy of its sample, the
	/// proxy pointing at it, an empty storage folder, and Main initialised as MainActivity does.
	/// </summary>
	public sealed class AppFixture : IDisposable
	{
		public static readonly string RepoDir = FindRepo();
		public readonly ContentServer.Server Server;
		public readonly TestActivity Activity = new TestActivity();

		public AppFixture()
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			Server = ContentServer.Server.StartNew(ContentServer.Server.CopySample());
			Environment.SetEnvironmentVariable("http_proxy", Server.ProxyUrl);
			Host.AppDir = Path.Combine(RepoDir, "001_telverio");
		}

		/// <summary>A new start of the app with an empty storage folder.</summary>
		public void NewStart()
		{
			Host.DataDir = Path.Combine(Path.GetTempPath(), "telverio-test-" + Guid.NewGuid().ToString("N"));
			Restart();
			Main.Initialize(Activity);
		}

		/// <summary>Forgets the app's singletons, as a new start of the app does.</summary>
		public static void Restart()
		{
			typeof(VersionManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(DatabaseManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Main.Reset();
		}

		static readonly InfosRecorder infos = new InfosRecorder();

		/// <summary>
		/// Starts the app's database, which asks for updates, and waits for the update's end: the
		/// update screen that an update with changes opens, then the info text.
		/// </summary>
		public string OpenDatabaseAndWaitForUpdate(bool changes = true)
		{
			UIManager.Instance.RegisterInfosListener(infos);
			infos.UpToDate.Reset();
			int screens = Activity.UpdateScreens;
			DatabaseManager.Instance.Initialize();
			for (int i = 0; changes && i < 600 && Activity.UpdateScreens == screens; i++)
			{
				Thread.Sleep(100);
				Looper.RunPending();
			}
			Assert.True(!changes || Activity.UpdateScreens == screens + 1, "no update screen");
			Assert.True(infos.UpToDate.Wait(TimeSpan.FromSeconds(60)), "no end of update");
			return infos.Last;
		}

		string installed;

		/// <summary>
		/// A device data folder where the app has already started once, its database installed
		/// and updated today: a device started on it shows the main screen after the splash.
		/// </summary>
		public string InstalledData()
		{
			if (installed == null)
			{
				installed = Path.Combine(Path.GetTempPath(), "telverio-installed-" + Guid.NewGuid().ToString("N"));
				using (var device = new DeviceSession(Server.ProxyUrl, installed))
				{
					device.Send("wait 8");
					Assert.Equal(0, device.Quit());
				}
			}
			string copy = Path.Combine(Path.GetTempPath(), "telverio-device-" + Guid.NewGuid().ToString("N"));
			foreach (string file in Directory.GetFiles(installed, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(installed, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			return copy;
		}

		/// <summary>The device on a copy of the installed data folder, on its main screen.</summary>
		public DeviceSession StartOnMainScreen(string package = null)
		{
			var device = new DeviceSession(Server.ProxyUrl, InstalledData(), package);
			device.Send("wait 6");
			return device;
		}

		public void Dispose()
		{
			Server.Dispose();
		}

		static string FindRepo()
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "001_telverio")))
				dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}

	public class TestActivity : Activity, SeBaladerSharedInterface
	{
		public int UpdateScreens;

		public bool isPaused()
		{
			return false;
		}

		public void LaunchActivityUpdateAvailable()
		{
			UpdateScreens++;
		}
	}

	public class InfosRecorder : InfosListener
	{
		public readonly ManualResetEventSlim UpToDate = new ManualResetEventSlim();
		public string Last;

		public void InfoUpdate(string txt)
		{
			Last = txt;
			if (txt == "L'application est à jour")
				UpToDate.Set();
		}
	}

	[CollectionDefinition("app")]
	public class AppCollection : ICollectionFixture<AppFixture>
	{
	}
}
