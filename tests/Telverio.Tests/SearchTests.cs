using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Telverio.Tests
{
	/// <summary>Recherche, Ailleurs and Mes balades: packs, their lists, search, filters, sort and map.</summary>
	[Collection("app")]
	public class SearchTests
	{
		readonly AppFixture app;

		public SearchTests(AppFixture app)
		{
			this.app = app;
		}

		static string Rows(string screen)
		{
			var rows = new System.Text.StringBuilder();
			foreach (string line in screen.Split('\n'))
			{
				if (line.Contains("item_betweencarou_text") || line.Contains("item_betweencarou_footer") || line.Contains("- TextView"))
					rows.Append(line.Substring(line.IndexOf('"')) + " ");
			}
			return rows.ToString().Trim();
		}

		[Fact]
		public void APackOpensItsWalksAndPoisWhichTheTextSearchFilters()
		{
			using (var device = app.StartOnMainScreen())
			{
				device.Send("tap tabs 1");
				device.TapRow("listsponsors", "Amiens au fil de l'eau");
				Assert.Equal("\"Balades\" \"Hortillonnages\" \"Saint-Leu\" \"Points d'intérêt\" \"Cathédrale Notre-Dame d'Amiens\" \"Office de tourisme d'Amiens\"", Rows(device.Send("screen")));

				device.TapRow("itemsListView", "Office de tourisme d'Amiens");
				Assert.Contains("FichePOITitle TextView \"Office de tourisme d'Amiens\"", device.Send("screen"));
				// Back from another tab, the page is there once.
				device.Send("tap tabs 0");
				device.Send("tap tabs 1");
				device.Send("back");
				Assert.Contains("txtTitle TextView \"Amiens au fil de l'eau\"", device.Send("screen"));

				device.TapRow("listsponsors", "Amiens au fil de l'eau");
				device.Send("submit search_bar_edittext SAINT");
				Assert.Equal("\"Balades\" \"Saint-Leu\" \"Points d'intérêt\"", Rows(device.Send("screen")));
				device.Send("submit search_bar_edittext 80000");
				Assert.Contains("\"Hortillonnages\" \"Saint-Leu\"", Rows(device.Send("screen")));
				device.Send("submit search_bar_edittext");
				Assert.Contains("\"Saint-Leu\" \"Points d'intérêt\" \"Cathédrale", Rows(device.Send("screen")));
				// A tap after searches opens the walk once: one back leaves its page.
				device.TapRow("itemsListView", "Saint-Leu");
				device.Send("back");
				Assert.DoesNotContain("fragment_balade_title", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void TheFiltersSortAndMapOfAPackList()
		{
			using (var device = app.StartOnMainScreen())
			{
				device.Send("tap tabs 1");
				device.TapRow("listsponsors", "Amiens au fil de l'eau");
				device.Send("tap image_advanced_search");
				device.Send("tap image_filter");
				string panel = device.Send("screen");
				Assert.Contains("CheckBox \"Pédestre\"", panel);
				Assert.Contains("CheckBox \"Barque\"", panel);
				Assert.Contains("CheckBox \"Culture et services\"", panel);
				device.Send("tap adv_duration_1");
				device.Send("tap grid_adv_bar_poi_type 0");
				device.Send("tap grid_adv_bar_poi_type 1");
				device.Send("tap adv_bar_visibility");
				Assert.Equal("\"Balades\" \"Saint-Leu\" \"Points d'intérêt\" \"Cathédrale Notre-Dame d'Amiens\"", Rows(device.Send("screen")));
				device.Send("tap adv_bar_end");

				device.Send("tap image_sort");
				device.Send("tap duree_button");
				Assert.StartsWith("\"Balades\" \"Saint-Leu\" \"Hortillonnages\"", Rows(device.Send("screen")));
				device.Send("tap name_button");
				Assert.StartsWith("\"Balades\" \"Hortillonnages\" \"Saint-Leu\"", Rows(device.Send("screen")));
				device.Send("gps 49.91 2.295");
				device.Send("tap dist_button");
				Assert.EndsWith("\"Office de tourisme d'Amiens\" \"Cathédrale Notre-Dame d'Amiens\"", Rows(device.Send("screen")));
				device.Send("tap image_sort");

				device.Send("tap image_map_button");
				string map = device.Send("screen");
				Assert.Contains("\"Cathédrale Notre-Dame d'Amiens\" 49.89460,2.30220", map);
				Assert.Contains("\"Les hortillonnages\" 49.89850,2.30400", map);
				device.Send("tap image_map_button");
				Assert.Contains("itemsListView ListView", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void TheFiltersLeaveOutWhatLacksTheirFieldAndUnplacedWalksOpenTheMap()
		{
			// Saint-Leu has no level, postal code nor department, neither walk of the pack a place,
			// the tourist office no type.
			string walksFile = Path.Combine(app.Server.DataDir, "walks.json"), poisFile = Path.Combine(app.Server.DataDir, "pois.json");
			string walks = File.ReadAllText(walksFile), pois = File.ReadAllText(poisFile);
			try
			{
				JArray list = JArray.Parse(walks);
				foreach (JObject walk in list.Where(w => (int)w["id"] < 103))
					walk.Remove("georeferencement_sy_rendre");
				foreach (string field in new[] { "caracteristiques_parcours_niveau", "georeferencement_code_postal", "georeferencement_departement2" })
					((JObject)list.Single(w => (int)w["id"] == 102)).Remove(field);
				File.WriteAllText(walksFile, list.ToString());
				JArray places = JArray.Parse(pois);
				((JObject)places.Single(p => (int)p["id"] == 206)).Remove("diffusion_classification_Id");
				File.WriteAllText(poisFile, places.ToString());

				using (var device = new DeviceSession(app.Server.ProxyUrl, Path.Combine(Path.GetTempPath(), "telverio-device-" + Guid.NewGuid().ToString("N"))))
				{
					device.Send("wait 8");
					device.Send("back");
					device.Send("tap tabs 1");
					device.TapRow("listsponsors", "Amiens au fil de l'eau");
					device.Send("tap image_advanced_search");
					// Opened, closed and opened again by its button, the panel filters.
					device.Send("tap image_filter");
					device.Send("tap image_filter");
					device.Send("tap image_filter");
					device.Send("tap grid_adv_bar_level 1");
					device.Send("tap adv_bar_visibility");
					string all = "\"Balades\" \"Hortillonnages\" \"Points d'intérêt\" \"Cathédrale Notre-Dame d'Amiens\" \"Office de tourisme d'Amiens\"";
					Assert.Equal(all, Rows(device.Send("screen")));

					device.Send("tap image_filter");
					device.Send("tap grid_adv_bar_level 0");
					device.Send("text edit_text_cp 80000");
					device.Send("tap adv_bar_visibility");
					Assert.Equal(all, Rows(device.Send("screen")));

					device.Send("tap image_filter");
					device.Send("text edit_text_cp");
					device.Send("text depunit somme");
					device.Send("tap grid_adv_bar_poi_type 0");
					device.Send("tap grid_adv_bar_poi_type 1");
					device.Send("tap adv_bar_visibility");
					Assert.Equal("\"Balades\" \"Hortillonnages\" \"Points d'intérêt\" \"Cathédrale Notre-Dame d'Amiens\"", Rows(device.Send("screen")));

					device.Send("tap image_map_button");
					Assert.Contains("\"Cathédrale Notre-Dame d'Amiens\" 49.89460,2.30220", device.Send("screen"));
					Assert.Equal(0, device.Quit());
				}
			}
			finally
			{
				File.WriteAllText(walksFile, walks);
				File.WriteAllText(poisFile, pois);
			}
		}

		[Fact]
		public void AilleursListsThePacksOfTheOtherApplicationAndMesBaladesStartsEmpty()
		{
			using (var device = app.StartOnMainScreen())
			{
				device.Send("tap tabs 3");
				device.Send("wait 1");
				Assert.Equal("\"Balades\" \"Points d'intérêt\"", Rows(device.Send("screen")));

				device.Send("tap tabs 2");
				string packs = device.Send("screen");
				Assert.Contains("txtTitle TextView \"Balades lorraines\"", packs);
				Assert.Contains("txtTitle TextView \"Patrimoine de Nancy\"", packs);
				Assert.DoesNotContain("Amiens au fil de l'eau", packs);
				device.TapRow("listsponsors", "Balades lorraines");
				Assert.Equal("\"Balades\" \"Stanislas\" \"Points d'intérêt\" \"Place Stanislas\"", Rows(device.Send("screen")));
				Assert.Equal(0, device.Quit());
			}
		}
	}
}
