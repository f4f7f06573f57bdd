/*
 * Runs the app's database install and content update in-process against the content server. It
 * then checks the SQLite file, the cfg files, and the lists exposed by DatabaseManager and Main.
 * The constructor calls NewStart for every test, so each test begins with an empty folder and
 * cleared singletons. Tests that model a later start edit a cfg file or the server's JSON, call
 * Restart, and update again. Server files are restored in finally blocks because the collection
 * shares one server. EscapeRecorder lets a test wait for async void work and catch what escapes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SQLite;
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
			// xUnit builds a new instance for each test, so this gives every test its own empty
			// storage folder.
			app.NewStart();
		}

		static string Root {
			get { return ResourceManager.GetRootPath(); }
		}

		[Fact]
		public void FirstStartInstallsTheDatabaseAndTheUpdateFillsIt()
		{
			// Before the first update there is no database file in the fresh folder.
			Assert.False(File.Exists(Path.Combine(Root, Main.DATABASE_PATH)));
			Assert.Equal("L'application est à jour", app.OpenDatabaseAndWaitForUpdate());

			Assert.True(File.Exists(Path.Combine(Root, Main.DATABASE_PATH)));
			// The date is stored in yyyyMMdd form. A later start on the same day reads it and
			// skips fetching.
			Assert.Equal("lastUpdateDate=" + DateTime.Now.ToString("yyyyMMdd"), File.ReadAllText(Path.Combine(Root, "updatedate.cfg")));
			DatabaseManager db = DatabaseManager.Instance;
			Assert.Equal(new[] { 1, 2 }, db.allApplications.Select(a => a.id).OrderBy(i => i));
			Assert.Equal(1, Main.MainApplication.id);
			Assert.Equal(1, db.GetApplication("solsalin.sebalader").id);
			// Packs are split by their application: 10 and 11 belong to application 1, the main
			// one, and 20 and 21 to the other.
			Assert.Equal(new[] { 10, 11 }, Main.MainApplicationPacks.Select(p => p.id));
			Assert.Equal(new[] { 20, 21 }, Main.OtherApplicationsPacks.Select(p => p.id));
			Assert.Equal(10, Main.MainApplication.Default_Pack.id);
			Assert.Equal(new[] { 101, 102 }, db.GetBaladesOfPack(10).Select(b => b.id));
			Balade walk = db.GetBaladeById(101);
			Assert.Equal("Les hortillonnages", walk.title);
			Assert.Equal(new[] { 201, 202 }, db.GetPoisOfBalade(walk).OrderBy(i => i));
			Assert.Equal(new[] { "Barque", "Pédestre" }, walk.activitiesList.OrderBy(a => a));
			Assert.Equal(new[] { 201, 202, 203, 204, 205, 206 }, db.poisFromAllApplications.Select(p => p.id).OrderBy(i => i));
			// Sponsor ids are nullable, hence the int? array.
			Assert.Equal(new int?[] { 301, 302 }, db.sponsorsFromAllApplications.Select(s => s.id).OrderBy(i => i));
		}

		[Fact]
		public void AStartOnTheSameDayFetchesNothing()
		{
			app.OpenDatabaseAndWaitForUpdate();
			var log = new StringWriter();
			// Synchronized because the server may write from several threads. Any request logged
			// from here on would mean the second start fetched.
			app.Server.Log = TextWriter.Synchronized(log);
			try
			{
				AppFixture.Restart();
				// false: a same-day start opens no update screen, so only the info text is
				// awaited.
				Assert.Equal("L'application est à jour", app.OpenDatabaseAndWaitForUpdate(false));
				// An empty log shows that the second start sent no request to the server.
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
				// Backdates the stored update date by one day so that the next start asks the
				// server again.
				File.WriteAllText(Path.Combine(Root, "updatedate.cfg"), "lastUpdateDate=" + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));

				AppFixture.Restart();
				app.OpenDatabaseAndWaitForUpdate();

				Assert.Null(DatabaseManager.Instance.GetBaladeById(104));
				// Walk 103 is kept, which shows that only the walk missing from the service was
				// deleted.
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
			// An older installed version makes the next start reinstall the bundled database.
			// Deleting the date file also makes it fetch again.
			File.WriteAllText(Path.Combine(Root, "version.cfg"), "lastInstalledVersion=0.9");
			File.Delete(Path.Combine(Root, "updatedate.cfg"));

			AppFixture.Restart();
			app.OpenDatabaseAndWaitForUpdate();

			Assert.Equal("lastInstalledVersion=1.0", File.ReadAllText(Path.Combine(Root, "version.cfg")));
			// The favourite is checked three ways: the list read from the database, the cached
			// list, and the walk's own flag.
			Assert.Equal(new[] { 102 }, DatabaseManager.Instance.GetMyFavouriteBaladesID());
			Assert.Equal(new List<int> { 102 }, DatabaseManager.Instance.myFavouriteBaladesID);
			Assert.True(DatabaseManager.Instance.GetBaladeById(102).IsOneOfMyFavourite);
		}

		[Fact]
		public void AFailedRequestKeepsTheUpdateDateSoTheNextUpdateFetchesWhatItMissed()
		{
			string sponsorsFile = Path.Combine(app.Server.DataDir, "sponsors.json");
			string sponsors = File.ReadAllText(sponsorsFile);
			try
			{
				// The service answers the sponsors' requests with an error.
				File.WriteAllText(sponsorsFile, "[");
				// The sponsors fail while the other requests succeed, so the update still ends
				// with its info text.
				app.OpenDatabaseAndWaitForUpdate();
				Assert.Empty(DatabaseManager.Instance.sponsorsFromAllApplications);
			}
			finally
			{
				File.WriteAllText(sponsorsFile, sponsors);
			}
			// After a failed request no date is written, so the next start updates again instead
			// of waiting a day.
			Assert.False(File.Exists(Path.Combine(Root, "updatedate.cfg")));

			AppFixture.Restart();
			app.OpenDatabaseAndWaitForUpdate();
			// The second update fetches the sponsors that the first one missed.
			Assert.Equal(new int?[] { 301, 302 }, DatabaseManager.Instance.sponsorsFromAllApplications.Select(s => s.id).OrderBy(i => i));
		}

		[Fact]
		public void ASecondUpdateOfTheSameRunReachesTheDatabase()
		{
			app.OpenDatabaseAndWaitForUpdate();
			DatabaseManager db = DatabaseManager.Instance;
			Balade walk = db.GetBaladeById(103);
			walk.title = "Baie de Somme";
			db.UpdateBaladeOnDatabase(walk);
			// The edit goes into the working copy first and then replaces the database. Reading it
			// back after Reset shows that the change reached the file.
			db.ReplaceOldWithUpdatedDatabase();

			db.Reset();
			Assert.Equal("Baie de Somme", db.GetBaladeById(103).title);
		}

		[Fact]
		public void AWalkWithoutPictureAddsNoPictureRow()
		{
			app.OpenDatabaseAndWaitForUpdate();
			Balade walk = DatabaseManager.Instance.GetBaladeById(104);
			walk.illustration_avant_achat_url = null;
			// Counts rows straight from the database file, independently of DatabaseManager.
			using (var file = new SQLiteConnection(DatabaseManager.CompleteDBPath))
			{
				int pictures = file.ExecuteScalar<int>("SELECT COUNT(*) FROM Illustration");
				// Two updates show that neither one adds a picture row when the picture URL is
				// null.
				DatabaseManager.Instance.UpdateBaladeOnAppDatabase(walk);
				DatabaseManager.Instance.UpdateBaladeOnAppDatabase(walk);
				Assert.Equal(pictures, file.ExecuteScalar<int>("SELECT COUNT(*) FROM Illustration"));
			}
		}

		[Fact]
		public void APlaceWithoutLocationIsAtZero()
		{
			app.OpenDatabaseAndWaitForUpdate();
			POI place = DatabaseManager.Instance.poisFromAllApplications.Single(p => p.id == 206);
			// Without a location, both coordinates read 0 rather than throwing.
			place.georeferencement_sy_rendre = null;
			Assert.Equal(0, place.latitude);
			Assert.Equal(0, place.longitude);
		}

		[Fact]
		public void AnAverageNoteReadsAlikeInAnEnglishCulture()
		{
			app.OpenDatabaseAndWaitForUpdate();
			Balade walk = DatabaseManager.Instance.GetBaladeById(102);
			CultureInfo french = CultureInfo.CurrentCulture;
			// The service answers 4.5 for notes 4 and 5. The test expects the same stored note, 4,
			// under en-US as under French, whose decimal mark differs.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			try
			{
				// Notes 4 and 5: the service answers "4.5".
				new EscapeRecorder().Run(() => VersionManager.Instance.AskForBaladeNoteAsync(walk));
			}
			finally
			{
				CultureInfo.CurrentCulture = french;
			}
			Assert.Equal(4, walk.note);
		}

		[Fact]
		public void TheTabBarColoursAreOpaque()
		{
			// Alpha 255 is full opacity, whatever the configured colour leaves out.
			Assert.Equal(System.Drawing.Color.FromArgb(255, 0x1B, 0x5E, 0x20), Customisation.TapBarColor());
			Assert.Equal(System.Drawing.Color.FromArgb(255, 0x4C, 0xAF, 0x50), Customisation.TapBarColorOver());
		}

		[Fact]
		public void AFailedPictureDownloadTellsItsCaller()
		{
			var recorder = new EscapeRecorder();
			string saved = "none";
			// The URL points at a missing image. The callback must be called with null, so saved
			// starts non-null to tell a null result apart from no call at all.
			recorder.Run(() => ImageTools.DownloadImage("http://content.example/try/files/images/missing.png", path => saved = path));
			Assert.Null(recorder.Escaped);
			// Null means the callback ran and reported the failure.
			Assert.Null(saved);
		}
	}

	/// <summary>
	/// The context of the async work started in Run: it runs what they post on the thread pool and
	/// keeps an exception that escapes them (an async void method's, or a completion handler's).
	/// </summary>
	public sealed class EscapeRecorder : SynchronizationContext
	{
		/// <summary>
		/// Count of posted callbacks and async void operations not yet finished. Run waits for it
		/// to reach zero.
		/// </summary>
		int running;
		/// <summary>
		/// Only the last escaped exception is kept if several occur.
		/// </summary>
		public Exception Escaped;

		/// <summary>Starts the work with this context, then waits until all it started has ended.</summary>
		public void Run(Action start)
		{
			// Async methods capture the current context when they start, so this context must be
			// set while start runs. The previous one is put back so the test thread is not left
			// with it.
			SynchronizationContext previous = Current;
			SetSynchronizationContext(this);
			try
			{
				start();
			}
			finally
			{
				SetSynchronizationContext(previous);
			}
			// Polls up to 300 times at 100 ms, about 30 s, then fails if work is still running.
			for (int i = 0; i < 300 && Volatile.Read(ref running) > 0; i++)
				Thread.Sleep(100);
			Assert.Equal(0, Volatile.Read(ref running));
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			// Counted before queueing, so Run cannot see zero while the callback is still waiting
			// on the pool.
			Interlocked.Increment(ref running);
			ThreadPool.QueueUserWorkItem(_ => {
				// Set on the pool thread so that continuations posted from there also come back
				// here and are counted.
				SetSynchronizationContext(this);
				try { d(state); }
				catch (Exception e) { Escaped = e; }
				finally { SetSynchronizationContext(null); Interlocked.Decrement(ref running); }
			});
		}

		/// <summary>
		/// The runtime calls OperationStarted when an async void method starts and
		/// OperationCompleted when it ends. Such a method is therefore counted until it returns.
		/// </summary>
		public override void OperationStarted() { Interlocked.Increment(ref running); }

		public override void OperationCompleted() { Interlocked.Decrement(ref running); }
	}
}
