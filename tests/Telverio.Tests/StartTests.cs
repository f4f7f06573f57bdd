using System;
using System.IO;
using telverio;
using Xunit;

namespace Telverio.Tests
{
	[Collection("app")]
	public class StartTests
	{
		readonly AppFixture app;

		public StartTests(AppFixture app)
		{
			this.app = app;
		}

		[Fact]
		public void TheAppStartsOnItsSplashThenShowsItsFourTabs()
		{
			string data = Path.Combine(Path.GetTempPath(), "telverio-device-" + Guid.NewGuid().ToString("N"));
			using (var device = new DeviceSession(app.Server.ProxyUrl, data))
			{
				Assert.Contains("== SplashActivity", device.Send("screen"));
				device.Send("wait 8");
				// The first update brings the whole content, so its end opens the update screen.
				Assert.Contains("== ActivityUpdateAvailable", device.Send("screen"));
				device.Send("back");
				string main = device.Send("screen");
				Assert.Contains("== MainActivity", main);
				Assert.Contains("tab activity: ActivityALaUne", main);
				foreach (string label in new[] { "À la une", "Recherche", "Ailleurs", "Mes balades" })
					Assert.Contains("texttab TextView \"" + label + "\"", main);
				Assert.Contains("carousel_shorttitre TextView \"Hortillonnages\"", main);

				string[] tabs = { "ActivitySearchItems", "ActivityOtherPacks", "ActivityMesBalades", "ActivityALaUne" };
				for (int i = 0; i < tabs.Length; i++)
				{
					device.Send("tap tabs " + (i + 1) % tabs.Length);
					Assert.Contains("tab activity: " + tabs[i], device.Send("screen"));
				}
				Assert.Equal(0, device.Quit());
			}

			// A second start uses the installed database and shows the carrousel without an update.
			string database = Path.Combine(data, "data", "solsalin.sebalader", "files", Main.DATABASE_PATH);
			DateTime installed = File.GetLastWriteTimeUtc(database);
			using (var device = new DeviceSession(app.Server.ProxyUrl, data))
			{
				device.Send("wait 6");
				string main = device.Send("screen");
				Assert.Contains("tab activity: ActivityALaUne", main);
				Assert.Contains("carousel_shorttitre TextView \"Hortillonnages\"", main);
				Assert.Equal(0, device.Quit());
			}
			Assert.Equal(installed, File.GetLastWriteTimeUtc(database));
		}

		[Fact]
		public void ASplashClosedBeforeItsDelayStartsNoMainScreen()
		{
			using (var device = new DeviceSession(app.Server.ProxyUrl, app.InstalledData()))
			{
				device.Send("back");
				device.Send("wait 6");
				Assert.Contains("== (no activity)", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
		}
	}
}
