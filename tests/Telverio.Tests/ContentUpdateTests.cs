using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using telverio;
using Xunit;

namespace Telverio.Tests
{
	[Collection("app")]
	public class ContentUpdateTests
	{
		readonly AppFixture app;

		public ContentUpdateTests(AppFixture app)
		{
			this.app = app;
			app.NewStart();
		}

		static string Root {
			get { return ResourceManager.GetRootPath(); }
		}

		[Fact]
		public void FirstStartInstallsTheDatabaseAndTheUpdateFillsIt()
		{
			Assert.False(File.Exists(Path.Combine(Root, Main.DATABASE_PATH)));
			Assert.Equal("L'application est à jour", app.OpenDatabaseAndWaitForUpdate());

			Assert.True(File.Exists(Path.Combine(Root, Main.DATABASE_PATH)));
			Assert.Equal("lastUpdateDate=" + DateTime.Now.ToString("yyyyMMdd"), File.ReadAllText(Path.Combine(Root, "updatedate.cfg")));
			DatabaseManager db = DatabaseManager.Instance;
			Assert.Equal(new[] { 1, 2 }, db.allApplications.Select(a => a.id).OrderBy(i => i));
			Assert.Equal(1, Main.MainApplication.id);
			Assert.Equal(new[] { 10, 11 }, Main.MainApplicationPacks.Select(p => p.id));
			Assert.Equal(new[] { 20, 21 }, Main.OtherApplicationsPacks.Select(p => p.id));
			Assert.Equal(10, Main.MainApplication.Default_Pack.id);
			Assert.Equal(new[] { 101, 102 }, db.GetBaladesOfPack(10).Select(b => b.id));
			Balade walk = db.GetBaladeById(101);
			Assert.Equal("Les hortillonnages", walk.title);
			Assert.Equal(new[] { 201, 202 }, db.GetPoisOfBalade(walk).OrderBy(i => i));
			Assert.Equal(new[] { "Barque", "Pédestre" }, walk.activitiesList.OrderBy(a => a));
			Assert.Equal(new[] { 201, 202, 203, 204, 205, 206 }, db.poisFromAllApplications.Select(p => p.id).OrderBy(i => i));
			Assert.Equal(new int?[] { 301, 302 }, db.sponsorsFromAllApplications.Select(s => s.id).OrderBy(i => i));
		}

		[Fact]
		public void AStartOnTheSameDayFetchesNothing()
		{
			app.OpenDatabaseAndWaitForUpdate();
			var log = new StringWriter();
			app.Server.Log = TextWriter.Synchronized(log);
			try
			{
				AppFixture.Restart();
				Assert.Equal("L'application est à jour", app.OpenDatabaseAndWaitForUpdate(false));
				Assert.Equal(string.Empty, log.ToString());
				Assert.NotNull(DatabaseManager.Instance.GetBaladeById(101));
			}
			finally
			{
				app.Server.Log = null;
			}
		}

		[Fact]
		public void AWalkRemovedFromTheServiceIsDeletedAtTheNextUpdate()
		{
			app.OpenDatabaseAndWaitForUpdate();
			string walksFile = Path.Combine(app.Server.DataDir, "walks.json");
			string walks = File.ReadAllText(walksFile);
			try
			{
				JArray list = JArray.Parse(walks);
				list.Where(w => (int)w["id"] == 104).ToList().ForEach(w => w.Remove());
				File.WriteAllText(walksFile, list.ToString());
				File.WriteAllText(Path.Combine(Root, "updatedate.cfg"), "lastUpdateDate=" + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));

				AppFixture.Restart();
				app.OpenDatabaseAndWaitForUpdate();

				Assert.Null(DatabaseManager.Instance.GetBaladeById(104));
				Assert.NotNull(DatabaseManager.Instance.GetBaladeById(103));
			}
			finally
			{
				File.WriteAllText(walksFile, walks);
			}
		}

		[Fact]
		public void ANewVersionReinstallsTheBundledDatabaseAndKeepsTheFavourites()
		{
			app.OpenDatabaseAndWaitForUpdate();
			DatabaseManager.Instance.AddBaladeToFavourites(DatabaseManager.Instance.GetBaladeById(102));
			File.WriteAllText(Path.Combine(Root, "version.cfg"), "lastInstalledVersion=0.9");
			File.Delete(Path.Combine(Root, "updatedate.cfg"));

			AppFixture.Restart();
			app.OpenDatabaseAndWaitForUpdate();

			Assert.Equal("lastInstalledVersion=1.0", File.ReadAllText(Path.Combine(Root, "version.cfg")));
			Assert.Equal(new[] { 102 }, DatabaseManager.Instance.GetMyFavouriteBaladesID());
			Assert.True(DatabaseManager.Instance.GetBaladeById(102).IsOneOfMyFavourite);
		}
	}
}
