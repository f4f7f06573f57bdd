/*
 * Drives the device through the walk page's 2D and 3D maps, a started walk's GPS checks, the walk
 * timer and the offline tile toggle, reading the screen dumps. Each test starts from the fixture's
 * installed data on the main screen, and most open the same walk page through OpenHortillonnages.
 * The timer test starts another package, whose first start runs its own update. Server files that
 * a test edits are restored in finally blocks because the whole collection shares one server.
 */
using System.IO;
using Xunit;

namespace Telverio.Tests
{
	/// <summary>The walk page's maps and the walk in progress: map content, off-route warning, timer, offline tiles.</summary>
	[Collection("app")]
	public class MapTests
	{
		/// <summary>
		/// Shared fixture that provides the server and the installed data folder each device starts
		/// on.
		/// </summary>
		readonly AppFixture app;

		public MapTests(AppFixture app)
		{
			this.app = app;
		}

		/// <summary>The walk page of Hortillonnages, once its GPX track (fetched when the carrousel shows the walk) is there.</summary>
		static void OpenHortillonnages(DeviceSession device)
		{
			device.TapRow("gallery", "Hortillonnages");
			// The extra second, on top of TapRow's own wait, gives the track time to arrive before
			// a map is read.
			device.Send("wait 1");
		}

		[Fact]
		public void TheMapsShowTheTrackAndMarkersAndOpenThePoiPages()
		{
			using (var device = app.StartOnMainScreen())
			{
				OpenHortillonnages(device);
				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				string map = device.Send("screen");
				// The 2D dump lists the map's settings, then the track as a path, then one item
				// per POI and one for the start.
				Assert.Contains("osm map: center 49.90250,2.30400 zoom 15, tiles Mapnik", map);
				Assert.Contains("path 13 points from 49.89850,2.30400", map);
				// POI items carry a uid and open their page. The start item in the next line has
				// none.
				Assert.Contains("item 0 [uid 0] \"Cathédrale Notre-Dame d'Amiens\" 49.89460,2.30220 - Ouvrir la fiche", map);
				Assert.Contains("item 1 [uid 1] \"Maison des hortillonnages\" 49.89900,2.30900 - Ouvrir la fiche", map);
				Assert.Contains("item 2 \"Départ de la balade\" 49.89850,2.30400", map);

				// Taps 2D item 1, the second POI, whose page opens next.
				device.Send("tap frame_mapOSM 1");
				device.Send("wait 1");
				Assert.Contains("FichePOITitle TextView \"Maison des hortillonnages\"", device.Send("screen"));
				device.Send("back");

				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				device.Send("tap fragment_mappage_map_3dImageButton");
				map = device.Send("screen");
				// The 3D map puts the start marker first, so a POI's marker index is one more than
				// its 2D item index.
				Assert.Contains("google map (hybrid) camera 49.89850,2.30400 zoom 18.0 tilt 65", map);
				Assert.Contains("marker 0 [m0] \"Départ de la balade\" 49.89850,2.30400", map);
				Assert.Contains("marker 1 [m1] \"Cathédrale Notre-Dame d'Amiens\" 49.89460,2.30220 - info: Ouvrir la fiche", map);
				Assert.Contains("line [pl0] 13 points", map);

				// The info window of a POI marker opens the POI page, whose maps show its marker.
				device.Send("tap frame_map3D 1");
				device.Send("wait 1");
				Assert.Contains("FichePOITitle TextView \"Cathédrale Notre-Dame d'Amiens\"", device.Send("screen"));
				device.Send("tap image_map_button");
				Assert.Contains("marker 0 [m0] \"Cathédrale Notre-Dame d'Amiens\" 49.89460,2.30220", device.Send("screen"));
				// One tap switches once.
				Assert.Equal(2, device.Send("tap buttonMap3D").Split("analytics: event UI/Map 3D/").Length);
				map = device.Send("screen");
				Assert.Contains("google map (hybrid) camera 49.89460,2.30220 zoom 18.0 tilt 65", map);
				Assert.Contains("marker 0 [m0] \"Cathédrale Notre-Dame d'Amiens\"", map);
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void AStartedWalkWarnsAFixFarFromTheTrack()
		{
			using (var device = app.StartOnMainScreen())
			{
				OpenHortillonnages(device);
				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				device.Send("tap fragment_mappage_balade_start_imageButton");
				// A fix next to the track's start raises no dialog.
				device.Send("gps 49.8985 2.3041");
				Assert.DoesNotContain("== dialog", device.Send("screen"));

				// A fix well away from the track raises the warning.
				device.Send("gps 49.95 2.40");
				Assert.Contains("message \"Vous vous êtes éloigné du parcours de la balade.\"", device.Send("screen"));
				device.Send("dialog OK");
				device.Send("gps 49.951 2.40");
				// The next far fix warns again, this time offering to stop.
				Assert.Contains("buttons: [OK] | [Arrêter]", device.Send("screen"));
				device.Send("dialog Arrêter");
				// Once the walk is stopped, far fixes raise nothing more.
				device.Send("gps 49.952 2.40");
				Assert.DoesNotContain("== dialog", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void TheTimerCountsPausesAndSharesItsTime()
		{
			// The other package shows different content from the same installed data.
			using (var device = app.StartOnMainScreen("sylanex.sebalader"))
			{
				// The package's first start: its update ends on the update screen.
				for (int i = 0; i < 10 && !device.Send("screen").Contains("== ActivityUpdateAvailable"); i++)
					device.Send("wait 1");
				// Back closes the update screen and returns to the main screen.
				device.Send("back");
				device.Send("wait 1");
				// Ailleurs, with this package's one other pack, opens on that pack's list.
				device.Send("tap tabs 2");
				Assert.Contains("item_betweencarou_text TextView \"Hortillonnages\"", device.Send("screen"));
				// A walk timed from Ailleurs leaves À la une on its carrousel; reset, it lets another walk be timed.
				device.TapRow("itemsListView", "Saint-Leu");
				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				device.Send("tap fragment_mappage_balade_start_imageButton");
				device.Send("dialog Démarrer");
				device.Send("dialog positive");
				device.Send("tap tabs 0");
				Assert.Contains("carousel_shorttitre TextView \"Stanislas\"", device.Send("screen"));
				device.Send("tap tabs 2");
				device.Send("wait 1");
				device.Send("tap fragment_resume_tapback_image");
				device.Send("tap resetButton");
				device.Send("tap tabs 0");
				device.TapRow("gallery", "Stanislas");
				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				device.Send("tap fragment_mappage_balade_start_imageButton");
				Assert.Contains("message \"Voulez-vous chronométrer votre balade ?\"", device.Send("screen"));
				device.Send("dialog Démarrer");
				device.Send("dialog positive");
				// 2.2 s leaves margin for the chrono to show two whole seconds.
				device.Send("wait 2.2");
				Assert.Contains("fragment_resume_chrono TextView \"00:00:02\"", device.Send("screen"));

				// Once stopped, the chrono keeps its value through the next wait.
				device.Send("tap fragment_resume_tapback_stop");
				device.Send("wait 1.5");
				Assert.Contains("fragment_resume_chrono TextView \"00:00:02\"", device.Send("screen"));

				device.Send("tap fragment_resume_tapback_image");
				string summary = device.Send("screen");
				// The date has any value. The pattern allows 3 or 4 for the Départ value, which
				// depends on how long the steps took, and 2 for the timed seconds.
				Assert.Matches(@"fragment_resume_content TextView ""\d\d/\d\d/\d{4}\\nDépart: 00:00:0[34]\\nDistance: 00:00:02""", summary);
				device.Send("tap shareButton");
				device.Send("text login lea");
				device.Send("text password secret");
				device.Send("dialog Ok");
				device.Send("wait 1");
				// The share lands in the server's chronos.json with the login and the 2 timed
				// seconds.
				string chronos = File.ReadAllText(Path.Combine(app.Server.DataDir, "chronos.json"));
				Assert.Contains("\"login\": \"lea\"", chronos);
				Assert.Contains("\"time\": 2", chronos);

				// Refused by the service (the walk is gone from its data), the share leaves the app running.
				string walks = Path.Combine(app.Server.DataDir, "walks.json"), saved = File.ReadAllText(walks);
				// An empty walk list makes the service refuse the share.
				File.WriteAllText(walks, "[]");
				try
				{
					device.Send("tap fragment_resume_tapback_image");
					device.Send("tap shareButton");
					device.Send("text login lea");
					device.Send("dialog Ok");
					device.Send("wait 1");
				}
				finally
				{
					File.WriteAllText(walks, saved);
				}
				// The chrono still on screen shows the app kept running after the refusal.
				Assert.Contains("fragment_resume_chrono TextView \"00:00:02\"", device.Send("screen"));

				device.Send("tap fragment_resume_tapback_image");
				device.Send("tap resetButton");
				// Reset removes the chrono from the screen, so a new start counts again from zero.
				Assert.DoesNotContain("fragment_resume_chrono", device.Send("screen"));
				device.Send("tap fragment_mappage_balade_start_imageButton");
				device.Send("dialog Démarrer");
				Assert.Contains("fragment_resume_chrono TextView \"00:00:00\"", device.Send("screen"));

				// While it runs, tab round trips add no copy of a pack's page in Recherche.
				device.Send("dialog positive");
				device.Send("tap tabs 1");
				device.TapRow("listsponsors", "Balades lorraines");
				// Two round trips between the tabs while the timer runs.
				for (int i = 0; i < 2; i++)
				{
					device.Send("tap tabs 0");
					device.Send("tap tabs 1");
				}
				device.Send("back");
				// A single back lands on the sponsor grid, so the round trips stacked no extra
				// pack page.
				Assert.Contains("listsponsors GridView", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void TheOfflineToggleDownloadsTheTileArchiveUsedWithoutNetwork()
		{
			using (var device = app.StartOnMainScreen())
			{
				OpenHortillonnages(device);
				device.Send("tap fragment_page_fiche_offline_toggle");
				// Right after the tap, the toggle is checked and disabled while the archive
				// downloads.
				Assert.Contains("fragment_page_fiche_offline_toggle ToggleButton \"Carte hors ligne\" [checked] [disabled]", device.Send("screen"));
				string screen = null;
				// Polls for up to about 15 s until the toggle is no longer disabled.
				for (int i = 0; i < 15 && (screen = device.Send("screen")).Contains("[disabled]"); i++)
					device.Send("wait 1");
				// The newline checks that nothing follows [checked] on the toggle's line. Carriage
				// returns are removed first so the check holds whatever line ends the output uses.
				Assert.Contains("fragment_page_fiche_offline_toggle ToggleButton \"Carte hors ligne\" [checked]\n", screen.Replace("\r", ""));
				// Off and on again on the same page: the download is queued again, once.
				device.Send("tap fragment_page_fiche_offline_toggle");
				device.Send("tap fragment_page_fiche_offline_toggle");
				Assert.Contains("fragment_page_fiche_offline_toggle ToggleButton \"Carte hors ligne\" [checked] [disabled]", device.Send("screen"));
				for (int i = 0; i < 15 && device.Send("screen").Contains("[disabled]"); i++)
					device.Send("wait 1");

				// With the network off, the map can only use the downloaded archive.
				device.Send("network off");
				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				// Tiles 101 at zooms 0 to 16 come from the offline archive.
				Assert.Contains("tiles 101 (zoom 0-16), offline archive ", device.Send("screen"));
				Assert.Contains("TILES/101.zip (16 tiles)", device.Send("screen"));
				// Opened again (3D, then 2D), the map takes the archive, the track and the items again.
				device.Send("tap fragment_mappage_map_3dImageButton");
				device.Send("tap fragment_mappage_map_2dImageButton");
				string map = device.Send("screen");
				Assert.Contains("TILES/101.zip (16 tiles)", map);
				Assert.Contains("path 13 points", map);

				// Off, the archive is deleted: the map is online again.
				device.Send("back");
				OpenHortillonnages(device);
				device.Send("tap fragment_page_fiche_offline_toggle");
				// Keeps only the rest of the toggle's own line, so a [checked] on another widget
				// does not count.
				Assert.DoesNotContain("[checked]", device.Send("screen").Split("fragment_page_fiche_offline_toggle")[1].Split('\n')[0]);
				device.Send("tap fragment_page_fiche_mode_carte_imagebutton");
				Assert.Contains("tiles Mapnik", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
		}
	}
}
