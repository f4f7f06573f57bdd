/*
 * Through a lazily created Instance, keeps a SQLite connection to the app's local content database
 * and serves its tables as lazily loaded in-memory lists: packs, balades, POIs, sponsors,
 * illustrations, link rows and favourites. The first use of the main connection works out the file
 * path. It replaces the file with the packaged copy when the file is missing or an update is
 * required, carrying over the MyBalades favourite rows, and then opens it. Content updates are
 * written to a separate staging copy reached through dbUpdate, which ReplaceOldWithUpdatedDatabase
 * copies back over the main file. The main connection must be opened before the staging one,
 * because the staging path is derived from the path that main initialisation stores. Cached lists
 * stay as first loaded until Reset sets them back to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Reflection;

using Android.App;
using SQLite;



namespace telverio
{
	/// <summary>
	/// Holds two connections, the main db and the staging dbUpdate, plus one cache field per table
	/// or derived list. Each public read goes through a property that loads its cache on first
	/// access and returns that same list object until Reset nulls it.
	/// </summary>
	internal class DatabaseManager
	{

		/// <summary>
		/// Created on the first read of Instance; the constructor is public, so separate instances
		/// with their own connections and caches can still be built.
		/// </summary>
		private static DatabaseManager _instance;
		/// <summary>
		/// Set at the very start of BackUpFavouritesAndSwapToNewDB, so the file swap runs at most
		/// once per instance, including when that method re-enters initialisation through the db
		/// property.
		/// </summary>
		private bool _isInitialized;
		/// <summary>
		/// True while a staging connection is open; ReplaceOldWithUpdatedDatabase clears it, so the
		/// next dbUpdate read copies the main file again.
		/// </summary>
		private bool _isUpdateVersionInitialized;
		private SQLiteConnection _db;
		/// <summary>
		/// Connection to the staging copy at CompleteUpdateVersionDBPath; the Update...OnDatabase
		/// writers that take no connection argument write here, not to the main file.
		/// </summary>
		private SQLiteConnection _dbUpdate;

		public DatabaseManager() {}

		public static DatabaseManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DatabaseManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Private gateway used by every read in this class: the first access opens the main file,
		/// so the swap and the update check happen on the first query rather than at construction.
		/// </summary>
		private SQLiteConnection db
		{
			get
			{
				if (_db == null)
				{
					Initialize();
				}
				return _db;
			}
		}

		/// <summary>
		/// Calling it again once _db is set does nothing, so callers may use it to force the open
		/// early.
		/// </summary>
		public void Initialize()
		{
			if (_db == null)
			{
				_db = InitializeDB();
			}
		}

		/// <summary>
		/// Requires the main connection to have been opened first, since the staging file is copied
		/// from completeDBPath, which only InitializeDB assigns.
		/// </summary>
		public SQLiteConnection dbUpdate
		{
			get
			{
				if (!_isUpdateVersionInitialized)
				{
					InitializeUpdateVersion();
				}

				return _dbUpdate;
			}
		}

		//SQL FILE PATH
		private static string completeDBPath;
		/// <summary>
		/// Null until the main connection has been opened for the first time.
		/// </summary>
		public static string CompleteDBPath
		{
			get
			{
				return completeDBPath;
			}
		}

		/// <summary>
		/// The staging file sits beside the main one, named as the main path with "_update"
		/// appended, so it follows completeDBPath whenever that is reassigned.
		/// </summary>
		private static string CompleteUpdateVersionDBPath
		{
			get
			{
				return completeDBPath + "_update";
			}

		}


		private SQLiteConnection InitializeDB()
		{
			// Recomputed on each call from ResourceManager's root and the relative name
			// Main.DATABASE_PATH.
			completeDBPath = Path.Combine(ResourceManager.GetRootPath(), Main.DATABASE_PATH);

			// if the db requires update, perform db version check
			if (!File.Exists(completeDBPath) || Main.Config("updateLocalSQLiteDatabase") == "true" && VersionManager.Instance.IsVersionOutOfDate() || Main.Config("forceUpdateLocalSQLiteDatabase") == "true")
			{
				// The condition above groups as: file missing, or (updateLocalSQLiteDatabase is
				// "true" and VersionManager reports out of date), or
				// forceUpdateLocalSQLiteDatabase is "true", because && binds tighter than ||. So
				// with the update flag "true" but the version current and no force flag, an
				// existing file is kept as is.
				if (!_isInitialized)
				{
					BackUpFavouritesAndSwapToNewDB();
				}
			}
			// Runs on every initialisation, whether or not the file was swapped.
			VersionManager.Instance.AskForUpdates();

			// The second argument is storeDateTimeAsTicks set to false, so DateTime columns are
			// kept as text rather than ticks.
			return new SQLiteConnection(completeDBPath, false);
		}

		/// <summary>
		/// Sets the flag even when _dbUpdate already existed; after ReplaceOldWithUpdatedDatabase
		/// clears both, the next call makes a fresh copy.
		/// </summary>
		public void InitializeUpdateVersion()
		{

			if (_dbUpdate == null)
			{
				_dbUpdate = InitializeUpdateVersionDB();
			}

			_isUpdateVersionInitialized = true;
		}

		private SQLiteConnection InitializeUpdateVersionDB()
		{
			// The current main file is copied first, so staged writes start from the live content
			// and the staging file holds the complete database when it is copied back.
			DuplicateDatabaseToUpdate();
			return new SQLiteConnection(CompleteUpdateVersionDBPath, false);

		}
		/**
		 * Copy DB from assets.
		 */
		private void CopyAppDbToLocalDb(string destFile)
		{
			// Deleting first matters because FileMode.OpenOrCreate below does not truncate, so a
			// shorter copy over a longer old file would otherwise keep the old trailing bytes.
			if (File.Exists(destFile))
			{
				File.Delete(destFile);
			}

			// The source is the database bundled in the app package, opened through
			// Main.OpenStreamFromPack under the same relative name used for the local file.
			using (Stream input = Main.OpenStreamFromPack(Main.DATABASE_PATH))
			{
				FileStream output = new FileStream(destFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

				input.CopyTo(output);
				input.Close();
				input.Dispose();
				output.Close();
			}
		}

		/**
		 * Copy from local source storage ot local dest storage.
		 */
		private void CopyLocalDbToLocalDb(string srcFile, string destFile)
		{
			// Same delete-then-copy steps as CopyAppDbToLocalDb, but the source is a local file
			// opened with FileShare.None, so the open fails if another handle already holds it.
			if (File.Exists(destFile))
			{
				File.Delete(destFile);
			}
			using (Stream input = new FileStream(srcFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				FileStream output = new FileStream(destFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

				input.CopyTo(output);
				input.Close();
				input.Dispose();
				output.Close();
			}
		}

		private void BackUpFavouritesAndSwapToNewDB()
		{
			// Set before anything else because the db read further down goes through the db
			// property, which re-enters InitializeDB while _db is still null; this flag stops that
			// inner call from starting the swap again, so it only opens the existing file.
			_isInitialized = true;

			//CASE 1 : VERSION UPDATE
			if (File.Exists(completeDBPath))
			{
				// CASE 1 builds a fresh packaged copy in a temporary file, writes the user's
				// MyBalades rows from the current file into it, then lets it replace the current
				// file, so content is renewed and favourites survive.
				string tempBackupDatabasePath = Path.Combine(ResourceManager.GetRootPath(), "~tempBackupDatabase");

				CopyAppDbToLocalDb(tempBackupDatabasePath);

				SQLiteConnection tempBackupDatabase = new SQLiteConnection(tempBackupDatabasePath, false);

				// This read goes through db and so opens the old file; the favourites therefore
				// come from the file about to be replaced.
				List<MyBalades> myFavourites = db.Table<MyBalades>().ToList<MyBalades>();

				 foreach (var item in myFavourites)
				{
					// InsertOrReplace issues INSERT OR REPLACE, so a favourite whose key the
					// packaged file already holds is overwritten rather than duplicated.
					tempBackupDatabase.InsertOrReplace(item, typeof(MyBalades));
				}

				CopyLocalDbToLocalDb(tempBackupDatabasePath, completeDBPath);

				File.Delete(tempBackupDatabasePath);
			}
			//CASE 2 : FIRST TIME SETUP
			else
			{
				// CASE 2: no local file exists yet, so the packaged database is copied straight to
				// the main path and there are no favourites to carry over.
				CopyAppDbToLocalDb(completeDBPath);
			}
		}

		/*
         * Reset used by Main.EndOfUpdate when an update brought changes
         */
		public void Reset()
		{
			// Every list cache is dropped, so the next property read reloads it from the main
			// connection. _mainApplication is not among them, so MainApplication keeps returning
			// the object loaded earlier, and _db and _dbUpdate stay open as they are.
			_packsFromAllApplications = null;
			_sponsorsFromAllApplications = null;
			_baladesFromAllApplications = null;
			_baladesFromAllApplicationsID = null;
			_baladesFromThisApplication = null;
			_poisFromAllApplications = null;
			_allApplications = null;
			_packs_have_balade = null;
			_packs_have_pois = null;
			_baladesIllustrations = null;
			_poisIllustrations = null;
			_baladesPois = null;
			_mainPack = null;
			p_h_bs = null;
			p_h_pois = null;
			_apps_have_pack = null;
			_apps_have_otherpack = null;
			_mainApplicationPacks = null;
			_otherApplicationsPacks = null;
			_myFavouriteBalades = null;
			_myFavouriteBaladesID = null;
			_myFavouritePOIs = null;
			_myFavouritePOIsID = null;

			Main.Reset();

		}

		#region FROM ALL APPLICATIONS
		/// <summary>
		/// A null value here means not loaded yet, which is also how Reset marks the list stale;
		/// the same convention holds for every cache field below.
		/// </summary>
		private List<Pack> _packsFromAllApplications;
		private List<Sponsor> _sponsorsFromAllApplications;

		#region Balade
		/// <summary>
		/// The whole Balade table in query order; every by-id balade lookup in this class scans
		/// this list.
		/// </summary>
		private List<Balade> _baladesFromAllApplications;
		/// <summary>
		/// Ids only, filled by a separate pass over the Balade table rather than derived from the
		/// list above.
		/// </summary>
		private List<int> _baladesFromAllApplicationsID;
		public List<Balade> baladesFromAllApplications
		{
			get
			{
				if (_baladesFromAllApplications == null)
				{
					GetAllBalades();
				}
				return _baladesFromAllApplications;
			}
		}

		public List<int> baladesFromAllApplicationsID
		{
			get
			{
				if (_baladesFromAllApplicationsID == null)
				{
					GetAllBaladesID();
				}
				return _baladesFromAllApplicationsID;
			}
		}

		private List<Balade> _baladesFromThisApplication;
		/// <summary>
		/// Balades of the main application, built by walking its packs in order; a balade that
		/// belongs to two of its packs appears twice.
		/// </summary>
		public List<Balade> baladesFromThisApplication
		{
			get
			{
				if (_baladesFromThisApplication == null)
				{
					_baladesFromThisApplication = GetBaladeFromApp(MainApplication);
				}
				return _baladesFromThisApplication;
			}

		}

		/// <summary>
		/// Gets the packs through GetPacksOfApplication, which also flags each pack for refresh,
		/// then concatenates each pack's balades in pack order.
		/// </summary>
		private List<Balade> GetBaladeFromApp(Application app)
		{
			List<Balade> baladesOfApp = new List<Balade>();
			var packs = GetPacksOfApplication(app);
			foreach (Pack p in packs)
			{
				baladesOfApp.AddRange(GetBaladesFromPack(p));
			}

			return baladesOfApp;
		}
		#endregion


		#region POI
		private List<POI> _poisFromAllApplications;
		/// <summary>
		/// Each POI in this list already carries its diffusion_classification object, filled in
		/// while loading.
		/// </summary>
		public List<POI> poisFromAllApplications
		{
			get
			{
				if (_poisFromAllApplications == null)
				{
					GetAllPOIs();
				}
				return _poisFromAllApplications;
			}
		}
		#endregion

		private List<Application> _allApplications;
		/// <summary>
		/// The whole Application table, fetched once per cache lifetime.
		/// </summary>
		public List<Application> allApplications
		{
			get
			{
				if (_allApplications == null)
				{
					_allApplications = GetApplications();
				}
				return _allApplications;
			}
		}
		private List<Pack_has_Balade> _packs_have_balade;
		private List<Pack_has_POI> _packs_have_pois;
		private List<Balade_has_Illustration> _baladesIllustrations; // huge list to get what we need from database
		private List<POI_has_Illustration> _poisIllustrations; // huge list to get what we need from database
		private List<Balade_Has_POI> _baladesPois;
		#endregion

		/// <summary>
		/// Not cleared by Reset; once a lookup has run, it holds either the matching row or an
		/// empty Application.
		/// </summary>
		private Application _mainApplication;
		private Pack _mainPack;
		/// <summary>
		/// A second cache of the Pack_has_Balade table, separate from _packs_have_balade and filled
		/// by a raw SQL query; Reset clears both.
		/// </summary>
		private List<Pack_has_Balade> p_h_bs;
		/// <summary>
		/// A second cache of Pack_has_POI, separate from _packs_have_pois; Reset clears both.
		/// </summary>
		private List<Pack_has_POI> p_h_pois;
		private List<Application_has_Pack> _apps_have_pack;
		private List<Application_has_OtherPack> _apps_have_otherpack;
		private List<Pack> _mainApplicationPacks;
		private List<Pack> _otherApplicationsPacks;
		/// <summary>
		/// The object lists resolve MyBalades ids against the full balade and POI lists and may
		/// hold nulls; the id lists keep only ids that resolve.
		/// </summary>
		private List<Balade> _myFavouriteBalades;
		private List<int> _myFavouriteBaladesID;
		private List<POI> _myFavouritePOIs;
		private List<int> _myFavouritePOIsID;


		#region FROM ALL APPLICATIONS

		#region PACK

		/// <summary>
		/// Packs from all applications.
		/// </summary>
		/// <value>The packs from all applications.</value>
		public List<Pack> packsFromAllApplications
		{
			get
			{
				if (_packsFromAllApplications == null)
				{
					GetAllPacks();
				}
				return _packsFromAllApplications;
			}
		}


		/// <summary>
		/// Sponsors from all applications.
		/// </summary>
		/// <value>The sponsors from all applications.</value>
		public List<Sponsor> sponsorsFromAllApplications
		{
			get
			{
				if (_sponsorsFromAllApplications == null)
				{
					GetAllSponsors();
				}
				return _sponsorsFromAllApplications;
			}
		}

		private void GetAllSponsors()
		{
			_sponsorsFromAllApplications = db.Table<Sponsor>().ToList<Sponsor>();
		}

		private void GetAllPacks()
		{

			_packsFromAllApplications = db.Table<Pack>().ToList<Pack>();

			// Every freshly loaded pack starts flagged for refresh. All pack lookups in this class
			// hand out these same instances, so the flags are shared by every caller.
			foreach (Pack pack in _packsFromAllApplications)
			{
				pack.needRefresh = true;
				pack.needRefreshObj = true;
			}
		}

		#endregion

		#region BALADE


		/// <summary>
		/// Getting all the balades from all the applications from the database
		/// </summary>
		private void GetAllBalades()
		{
			
			// Iterating the TableQuery is what runs the SELECT; rows are copied one by one into a
			// new list.
			TableQuery<Balade> table1 = db.Table<Balade>();
			_baladesFromAllApplications = new List<Balade>();

			foreach (Balade item in table1)
			{
				_baladesFromAllApplications.Add(item);
			}
		}

		private void GetAllBaladesID()
		{
			
			// Queries the table again instead of reading baladesFromAllApplications, so the two
			// caches can be filled independently and in either order.
			TableQuery<Balade> table1 = db.Table<Balade>();
			_baladesFromAllApplicationsID = new List<int>();

			foreach (Balade item in table1)
			{
				_baladesFromAllApplicationsID.Add(item.id);
			}
		}

		#endregion

		#region PACK HAVE BALADES
		/// <summary>
		/// Pack_has_Balade from all applications
		/// </summary>
		/// <value>The packs have balade.</value>
		public List<Pack_has_Balade> packs_have_balade
		{
			get
			{
				if (_packs_have_balade == null)
				{
					GetPacksHaveBalades();
				}
				return _packs_have_balade;
			}
		}


		private void GetPacksHaveBalades()
		{
			_packs_have_balade = db.Table<Pack_has_Balade>().ToList<Pack_has_Balade>();
		}

		/// <summary>
		/// Gets the balades of pack.
		/// </summary>
		/// <returns>The balades of pack.</returns>
		/// <param name="pack">The Pack.</param>
		public List<Balade> GetBaladesFromPack(Pack pack)
		{

			// The filter runs in memory over the cached link table, and the ids keep the link
			// rows' order.
			var balades_id = from p_has_b in packs_have_balade where p_has_b.id_pack == pack.id select p_has_b.id_balade;
			List<Balade> res = new List<Balade>();

			foreach (int i_id in balades_id)
			{
				// Single throws when an id matches no loaded balade or matches several, so every
				// link row for this pack must point at exactly one balade.
				res.Add(baladesFromAllApplications.Single(b => b.id == i_id));
			}
			return res;
		}

		#endregion

		#region PACK HAVE POIS
		/// <summary>
		/// Pack_has_POI from all applications
		/// </summary>
		/// <value>The packs have POIs.</value>
		public List<Pack_has_POI> packs_have_pois
		{
			get
			{
				if (_packs_have_pois == null)
				{
					GetPacksHavePOIs();
				}
				return _packs_have_pois;
			}
		}


		private void GetPacksHavePOIs()
		{
			_packs_have_pois = db.Table<Pack_has_POI>().ToList<Pack_has_POI>();
		}

		#endregion

		#region POI
		private void GetAllPOIs()
		{
			TableQuery<POI> table1 = db.Table<POI>();
			_poisFromAllApplications = new List<POI>();
			// i is the index of the item just added, so _poisFromAllApplications[i] is always the
			// current POI; for the third row, i is 2.
			int i = 0;
			foreach (POI item in table1)
			{
				_poisFromAllApplications.Add(item);
				int id_class = _poisFromAllApplications[i].diffusion_classification_Id;
				// One lookup per POI by primary key in POI_Classification; when no row matches,
				// Find returns null and the property is left null.
				POI_Classification cur = db.Find<POI_Classification>(id_class);
				_poisFromAllApplications[i].diffusion_classification = cur;
				i++;
			}
		}

		#endregion

		#region ACTIVITE
		public List<string> GetActivite(int id_balade)
		{
			// Loads the whole Balade_has_Activite table on every call, with no cache, and then
			// keeps only the activite values for this one balade.
			var balade_has_activities = db.Table<Balade_has_Activite>().ToList<Balade_has_Activite>();
			var activities = from item in balade_has_activities where item != null && item.id_balade == id_balade select item.activite;
			return activities.ToList<string>();
		}
		#endregion

		#region ILLUSTRATION

		/// <summary>
		/// A null url gives null. Otherwise the Illustration keyed by url is returned; when none
		/// exists, a bare row for that url is first created in the main database, not the staging
		/// one, and then read back.
		/// </summary>
		public Illustration GetIllustration(string url)
		{

			if (url == null)
			{
				return null;
			}

			Illustration ill = db.Find<Illustration>(url);
			if (ill != null) {
				return ill;
			}

			return InsertIllustrationOnDatabase(url, false);
		}

		public List<Balade_has_Illustration> baladesIllustrations
		{
			get
			{
				if (_baladesIllustrations == null)
				{
					GetBaladesIllustrations();
				}
				return _baladesIllustrations;
			}
		}

		private void GetBaladesIllustrations()
		{
			// Keeps the first row of each (id_balade, url_illustration) pair and drops later
			// repeats by comparing against every row kept so far; rows (5,a), (5,a), (6,a) give
			// (5,a), (6,a).
			List<Balade_has_Illustration> ill_of_b_temp = db.Table<Balade_has_Illustration>().ToList<Balade_has_Illustration>();
			_baladesIllustrations = new List<Balade_has_Illustration>();

			foreach (Balade_has_Illustration b_h_i in ill_of_b_temp)
			{
				bool found = false;
				foreach (Balade_has_Illustration i in _baladesIllustrations)
				{
					if (b_h_i.id_balade == i.id_balade && b_h_i.url_illustration.Equals(i.url_illustration))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					_baladesIllustrations.Add(b_h_i);
				}
			}
		}

		public List<POI_has_Illustration> poisIllustrations
		{
			get
			{
				if (_poisIllustrations == null)
				{
					GetPoisIllustrations();
				}
				return _poisIllustrations;
			}
		}

		private void GetPoisIllustrations()
		{
			// Same first-wins de-duplication as for balades, keyed on (id_poi, url_illustration).
			List<POI_has_Illustration> ill_of_p_temp = db.Table<POI_has_Illustration>().ToList<POI_has_Illustration>();
			_poisIllustrations = new List<POI_has_Illustration>();

			foreach (POI_has_Illustration p_h_i in ill_of_p_temp)
			{
				bool found = false;
				foreach (POI_has_Illustration i in _poisIllustrations)
				{
					if (p_h_i.id_poi == i.id_poi && p_h_i.url_illustration.Equals(i.url_illustration))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					_poisIllustrations.Add(p_h_i);
				}
			}
		}

		public List<Illustration> GetIllustrationsOfBalade(Balade b)
		{
			// A null balade gives an empty list rather than null.
			if (b == null)
			{
				return new List<Illustration>();
			}
			// For each url linked to b, records the url in b.illustrations if it is not there yet,
			// then returns its Illustration, creating a bare row in the main database when none
			// exists; the result follows link order.
			var ills_url = from ill in baladesIllustrations where ill.id_balade == b.id select ill.url_illustration;
			List<Illustration> illList = new List<Illustration>();

			foreach (string url in ills_url)
			{
				if (!b.illustrations.Contains(url))
				{
					b.illustrations.Add(url);
				}
				Illustration ill = db.Find<Illustration>(url);
				if (ill == null)
				{
					ill = InsertIllustrationOnDatabase(url, false);
				}
				illList.Add(ill);
			}
			return illList;
		}

		public List<Illustration> GetIllustrationsOfPOI(POI p)
		{
			List<Illustration> illList = new List<Illustration>();
			if (p == null)
			{
				return illList;
			}

			// Same steps as GetIllustrationsOfBalade, with the same side effect on
			// p.illustrations.
			var ills_url = from ill in poisIllustrations where ill.id_poi == p.id select ill.url_illustration;
			foreach (string url in ills_url)
			{
				if (!p.illustrations.Contains(url))
				{
					p.illustrations.Add(url);
				}
				Illustration ill = db.Find<Illustration>(url);
				if (ill == null)
				{
					ill = InsertIllustrationOnDatabase(url, false);
				}
				illList.Add(ill);
			}

			return illList;
		}

		public Illustration GetCarrouselIllustrationOfBalade(Balade b)
		{
			if (b == null)
			{
				return null;
			}
			// Get, unlike Find, throws when no row has that key, so a carrousel url without an
			// Illustration row raises here instead of giving null.
			return db.Get<Illustration>(b.illustration_carrousel_url);
		}

		public Illustration GetCarrouselIllustrationOfPOI(POI p)
		{
			if (p == null)
			{
				return null;
			}
			return db.Get<Illustration>(p.illustration_image_carrousel_url);
		}
		#endregion

		#region POI
		public List<Balade_Has_POI> baladesPois
		{
			get
			{
				if (_baladesPois == null)
				{
					GetBaladesPois();
				}
				return _baladesPois;
			}
		}

		private void GetBaladesPois()
		{
			TableQuery<Balade_Has_POI> query = db.Table<Balade_Has_POI>();
			_baladesPois = new List<Balade_Has_POI>();
			foreach (Balade_Has_POI item in query)
			{
				_baladesPois.Add(item);
			}
		}

		public List<POI> GetPoisObjOfBalade(Balade b)
		{

			List<POI> pois = new List<POI>();

			// GetPoisOfBalade supplies the linked POI ids; each one is then resolved against the
			// full POI list.
			List<int> poisIds = GetPoisOfBalade(b);

			foreach (int i_id in poisIds)
			{
				POI poi = null;

				try
				{
					// Single inside try means an id with no POI, or with several, is logged and
					// skipped, so the result can be shorter than the link list; an empty POI list
					// gives an empty result.
					if (poisFromAllApplications != null && poisFromAllApplications.Count() > 0)
					{
						poi = poisFromAllApplications.Single(p => p.id == i_id);
					}

				}
				catch (Exception e)
				{
					Console.WriteLine ("Exception Getting Poi : " + e);
				}

				if (poi != null)
				{
					pois.Add(poi);
				}
			}
			return pois;
		}
		public List<int> GetPoisOfBalade(Balade b)
		{
			// b must not be null, since its id is read directly.
			var localBaladesPois = from b_h_p in baladesPois where b_h_p.id_balade == b.id select b_h_p.id_poi;

			return localBaladesPois.ToList<int>();
		}

		public List<Balade> GetBaladesOfPOI(POI p)
		{
			var balades_id = from b_h_p in baladesPois where b_h_p.id_poi == p.id select b_h_p.id_balade;
			List<Balade> res = new List<Balade>();

			foreach (int i_id in balades_id)
			{
				// Unlike GetPoisObjOfBalade there is no catch here: Single throws when a linked
				// balade id is not loaded or appears twice.
				res.Add(baladesFromAllApplications.Single(b => b.id == i_id));
			}
			return res;
		}
		#endregion
		#endregion

		public Sponsor GetSponsor(int id_sponsor)
		{
			// Find returns null for an unknown id.
			return db.Find<Sponsor>(id_sponsor);
		}

		#region APPLICATION
		public Application MainApplication
		{

			get
			{
				if (_mainApplication == null)
				{
					GetMainApplication();
				}
				return _mainApplication;
			}
		}

		private void GetMainApplication()
		{
			// Builds by hand the predicate a => a.name == Main.ApplicationName with string
			// equality, reading the name through Main's static getter, for sqlite-net to turn into
			// a WHERE clause.
			ParameterExpression pe1 = Expression.Parameter(typeof(Application), "a");

			// An empty name leaves _mainApplication null, so MainApplication returns null and
			// repeats this check on every access.
			if (String.IsNullOrEmpty(Main.ApplicationName))
			{
				return;
			}

			_mainApplication = db.Find<Application>(
				Expression.Lambda<Func<Application, bool>>(
				Expression.Equal(
					Expression.Property(
						pe1,
						typeof(Application).GetMethod("get_name")
				),
				Expression.Property(
					null,
					typeof(Main).GetMethod("get_ApplicationName")
				),
					false,
					typeof(string).GetMethod("op_Equality", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(string), typeof(string) }, null)
				)
				, new ParameterExpression[] { pe1 }));




			// An unmatched name yields a new, empty Application, so later reads return it without
			// querying again.
			if (_mainApplication == null)
			{
				_mainApplication = new Application();
			}

		}

		public Pack MainPack
		{
			get
			{
				if (_mainPack == null)
				{
					GetMainPack();
				}

				return _mainPack;
			}
		}
		private void GetMainPack()
		{
			// MainApplication must be non-null here, which requires Main.ApplicationName to be
			// set.
			int mainPackId = MainApplication.Default_Pack_Id;

			_mainPack = db.Find<Pack>(p => p.id == mainPackId);

			// When the default pack id has no row, falls back to the first of
			// Main.MainApplicationPacks; if that is empty too, _mainPack stays null and the lookup
			// runs again on the next MainPack read.
			if (_mainPack == null && Main.MainApplicationPacks.Count > 0)
			{
				_mainPack = Main.MainApplicationPacks[0];
			}
		}

		public Sponsor GetSponsorOfPack(Pack pack)
		{
			// A pack without sponsor_id has no sponsor; otherwise the row is looked up by that id
			// and may still be null.
			int? id_sponsor = pack.sponsor_id;
			if (id_sponsor != null)
			{
				return db.Find<Sponsor>(id_sponsor);
			}
			return null;

		}

		/// <summary>
		/// Gets the balades of pack.
		/// </summary>
		/// <returns>The balades of pack.</returns>
		/// <param name="pack">The Pack.</param>
		/// <param name="baladesID">Optional Balades' ids registered with DatabaseManager.GetBaladesIDOfPack method </param> 
		public List<Balade> GetBaladesOfPack(Pack pack, List<int> baladesID = null)
		{
			// Both overloads share one body; the int version shows how baladesID changes the
			// lookup.
			return GetBaladesOfPack(pack.id, baladesID);
		}

		/// <summary>
		/// Gets the Balades' id of pack.
		/// </summary>
		/// <returns>The balades' id of pack.</returns>
		/// <param name="pack">The Pack.</param> 
		public List<int> GetBaladesIDOfPack(Pack pack)
		{
			return GetBaladesIDOfPack(pack.id);
		}

		private List<Pack_has_Balade> Packs_Have_Balades
		{
			get
			{
				if (p_h_bs == null)
				{
					// Raw SELECT rather than Table<>, loaded once into a cache distinct from
					// packs_have_balade.
					p_h_bs = db.Query<Pack_has_Balade>(String.Format(@"SELECT * FROM Pack_has_Balade;"));
				}
				return p_h_bs;
			}

		}

		/// <summary>
		/// Gets the balades of pack.
		/// </summary>
		/// <returns>The balades of pack.</returns>
		/// <param name="idPack">Identifier pack.</param>
		public List<Balade> GetBaladesOfPack(int idPack, List<int> baladesID = null)
		{
			
			List<Balade> list = new List<Balade>();
			// Without baladesID, the pack's link rows come from Packs_Have_Balades; with it, those
			// ids are used as given and the link table is not consulted. Either way, ids with no
			// loaded balade are skipped, so ids [4, 99] with no balade 99 give one balade.
			if (baladesID == null)
			{
				
				var query = from p_h_b in Packs_Have_Balades where p_h_b.id_pack == idPack select p_h_b;
				foreach (Pack_has_Balade p_h_b in query)
				{
					Balade balade = baladesFromAllApplications.Find(b => b.id == p_h_b.id_balade);
					if (balade != null)
					{
						list.Add(balade);
					}
				}
			}
			else
			{
				foreach (int i in baladesID)
				{
					Balade balade = baladesFromAllApplications.Find(b => b.id == i);
					if (balade != null)
					{
						list.Add(balade);
					}
				}

			}

			return list;
		}

		/// <summary>
		/// Gets the balades' id of pack.
		/// </summary>
		/// <returns>The balades id of pack.</returns>
		/// <param name="idPack">Identifier pack.</param>
		public List<int> GetBaladesIDOfPack(int idPack)
		{

			List<int> baladesIdList = new List<int>();
			// Order follows the cached link rows, and duplicate link rows give duplicate ids.
			var query = from p_h_b in Packs_Have_Balades where p_h_b.id_pack == idPack select p_h_b;
			foreach (Pack_has_Balade p_h_b in query.ToList<Pack_has_Balade>())
			{
				baladesIdList.Add(p_h_b.id_balade);
			}
			return baladesIdList;

		}

		/// <summary>
		/// Pack_has_POI of all packs.
		/// </summary>
		private List<Pack_has_POI> Packs_Have_POIs
		{
			get
			{
				if (p_h_pois == null)
				{
					// Table<> form, filling the second Pack_has_POI cache.
					p_h_pois = db.Table<Pack_has_POI>().ToList<Pack_has_POI>();
				}
				return p_h_pois;
			}

		}

		public List<POI> GetPOIsOfPack(Pack pack)
		{
			return GetPOIsOfPack(pack.id);
		}

		/// <summary>
		/// Gets the POI of pack.
		/// </summary>
		/// <returns>The POI of pack.</returns>
		/// <param name="idPack">Identifier pack.</param>
		public List<POI> GetPOIsOfPack(int idPack)
		{
			List<POI> list = new List<POI>();

			// Link rows for the pack are resolved against the full POI list; ids with no POI are
			// skipped.
			var query = from p_h_p in Packs_Have_POIs where p_h_p.id_pack == idPack select p_h_p;
			List<Pack_has_POI> poiIDList = (query).ToList();
			foreach (Pack_has_POI p_h_p in poiIDList)
			{
				POI poi = poisFromAllApplications.Find(p => p.id == p_h_p.id_poi);
				if (poi != null)
				{
					list.Add(poi);
				}
			}

			return list;
		}

		public List<Sponsor> GetSponsorsOfApplication(Application app)
		{
			List<Sponsor> list = new List<Sponsor>();
			var query = db.Table<Sponsor_has_Application>();
			// The filter runs in SQL on this application's id. Each link row then resolves against
			// the cached sponsors, and Find adds null for a sponsor id with no loaded row.
			var asList = query.Where(a_h_s => a_h_s.id_application == app.id).ToList<Sponsor_has_Application>();
			foreach (Sponsor_has_Application s_h_a in asList)
			{
				list.Add(sponsorsFromAllApplications.Find(s => s.id == s_h_a.id_sponsor));
			}
			return list;
		}

		public void RemoveSponsorOnDatabase(Sponsor s)
		{
			// Deletes by primary key from the main database only; the cached sponsor lists keep
			// the object until Reset.
			db.Delete<Sponsor>(s.id);
		}

		private List<Application_has_Pack> apps_have_pack
		{
			get
			{
				if (_apps_have_pack == null)
				{
					// Loaded once from the main database; GetPacksOfApplication and
					// GetAllPacksExceptFromApplication both read this cache.
					_apps_have_pack = db.Table<Application_has_Pack>().ToList<Application_has_Pack>();
				}
				return _apps_have_pack;
			}
		}
		private List<Application_has_OtherPack> apps_have_otherpack
		{
			get
			{
				if (_apps_have_otherpack == null)
				{
					_apps_have_otherpack = db.Table<Application_has_OtherPack>().ToList<Application_has_OtherPack>();
				}
				return _apps_have_otherpack;
			}
		}

		public List<Pack> MainApplicationPacks
		{
			get
			{
				if (_mainApplicationPacks == null)
				{
					// Computed once per cache lifetime; since GetPacksOfApplication calls
					// ClearPacks on the application it gets, the first read also does that to
					// MainApplication.
					_mainApplicationPacks = GetPacksOfApplication(MainApplication);
				}
				return _mainApplicationPacks;
			}
		}

		public List<Pack> OtherApplicationsPacks
		{
			get
			{
				if (_otherApplicationsPacks == null)
				{
					_otherApplicationsPacks = GetOtherPacksOfApplication(MainApplication);
				}
				return _otherApplicationsPacks;
			}
		}

		public Pack GetPackById(int id)
		{
			// Linear scan of the cached packs, returning null for an unknown id.
			return packsFromAllApplications.Find(s => s.id == id);
		}

		public Balade GetBaladeById(int id)
		{
			return baladesFromAllApplications.Find(s => s.id == id);
		}

		public List<Balade> GetBaladesByIds(List<int> ids)
		{
			// Runs ids.Contains for every balade, so cost grows with both lists. The result
			// follows balade table order, not the order of ids, and unknown ids are ignored.
			return baladesFromAllApplications.FindAll(s => ids.Contains(s.id));
		}

		public List<POI> GetPOIsByIds(List<int> ids)
		{
			return poisFromAllApplications.FindAll(s => ids.Contains(s.id));
		}

		public List<Pack> GetPacksOfApplication(Application app)
		{
			List<Pack> list = new List<Pack>();
			// This application's links, taken from the cached Application_has_Pack rows, are
			// resolved to the shared Pack instances; each pack found is flagged for refresh, and
			// links to unknown packs are skipped.
			var query = from a_h_p in apps_have_pack where a_h_p.id_application == app.id select a_h_p;
			var m_list = query.ToList();

			app.ClearPacks();

			foreach (Application_has_Pack a_h_p in m_list)
			{
				Pack p = packsFromAllApplications.Find(s => s.id == a_h_p.id_pack);
				if (p != null)
				{
					p.needRefresh = true;
					p.needRefreshObj = true;
					list.Add(p);
				}
			}

			return list;
		}

		public List<Pack> GetOtherPacksOfApplication(Application app)
		{
			List<Pack> list = new List<Pack>();

			// Same steps as GetPacksOfApplication, but over Application_has_OtherPack, with
			// ClearOtherPacks called on the application.
			var query = from a_h_p in apps_have_otherpack where a_h_p.id_application == app.id select a_h_p;
			var m_list = query.ToList();

			app.ClearOtherPacks();

			foreach (Application_has_OtherPack a_h_p in m_list)
			{
				Pack p = packsFromAllApplications.Find(s => s.id == a_h_p.id_pack);
				if (p != null)
				{
					p.needRefresh = true;
					p.needRefreshObj = true;
					list.Add(p);
				}
			}

			return list;
		}

		public List<Pack> GetAllPacksExceptFromApplication(Application app)
		{
			List<Pack> list = new List<Pack>();

			// Takes every link row of every other application, so a pack linked to several of them
			// is added once per link.
			var query = from a_h_p in apps_have_pack where !(a_h_p.id_application == app.id) select a_h_p;
			var m_list = query.ToList();

			foreach (Application_has_Pack a_h_p in m_list)
			{
				Pack p = packsFromAllApplications.Find(s => s.id == a_h_p.id_pack);
				if (p != null)
				{
					// needRefresh is set only on a pack's first occurrence in the list, while
					// needRefreshObj is set on every occurrence.
					if (!list.Contains(p))
					{
						p.needRefresh = true;
					}
					p.needRefreshObj = true;
					list.Add(p);
				}
			}

			return list;
		}

		public List<Balade> myFavouriteBalades
		{
			get
			{
				if (_myFavouriteBalades == null)
				{
					_myFavouriteBalades = GetMyFavouriteBalades();
				}
				return _myFavouriteBalades;
			}
		}
		public List<int> myFavouriteBaladesID
		{
			get
			{
				if (_myFavouriteBaladesID == null)
				{
					_myFavouriteBaladesID = GetMyFavouriteBaladesID();
				}
				return _myFavouriteBaladesID;
			}
		}

		public List<POI> myFavouritePOIs
		{
			get
			{
				if (_myFavouritePOIs == null)
				{
					_myFavouritePOIs = GetMyFavouritePOIs();
				}
				return _myFavouritePOIs;
			}
		}
		public List<int> myFavouritePOIsID
		{
			get
			{
				if (_myFavouritePOIsID == null)
				{
					_myFavouritePOIsID = GetMyFavouritePOIsID();
				}
				return _myFavouritePOIsID;
			}
		}
		private List<Balade> GetMyFavouriteBalades()
		{
			List<MyBalades> query = db.Table<MyBalades>().ToList<MyBalades>();
			List<Balade> results = new List<Balade>();
			foreach (MyBalades myB in query)
			{
				// One entry per MyBalades row in table order; a row whose id_balade has no loaded
				// balade adds null, so rows 3 and 9 with no balade 9 give [balade 3, null].
				results.Add(baladesFromAllApplications.Find(b => b.id == myB.id_balade));
			}
			return results;
		}

		public List<int> GetMyFavouriteBaladesID()
		{
			List<int> results = new List<int>();

			List<MyBalades> query = db.Table<MyBalades>().ToList<MyBalades>();
			foreach (MyBalades m in query)
			{
				// Same rows as GetMyFavouriteBalades, but ids with no loaded balade are left out,
				// so rows 3 and 9 with no balade 9 give [3].
				if (baladesFromAllApplications.Find(b => b.id == m.id_balade) != null)
				{
					results.Add(m.id_balade);
				}
			}

			return results;
		}

		private List<POI> GetMyFavouritePOIs()
		{
			List<MyBalades> query = db.Table<MyBalades>().ToList<MyBalades>();
			List<POI> results = new List<POI>();
			foreach (MyBalades myB in query)
			{
				// POI favourites share the MyBalades table: a row counts when its id_balade equals
				// a POI id, and unmatched rows add null here.
				results.Add(poisFromAllApplications.Find(p => p.id == myB.id_balade));
			}
			return results;
		}
		public List<int> GetMyFavouritePOIsID()
		{
			List<int> results = new List<int>();

			List<MyBalades> query = db.Table<MyBalades>().ToList<MyBalades>();
			foreach (MyBalades m in query)
			{
				// Keeps only the ids that match a loaded POI.
				if (poisFromAllApplications.Find(p => p.id == m.id_balade) != null)
				{
					results.Add(m.id_balade);
				}
			}

			return results;
		}
		public void AddBaladeToFavourites(Balade b)
		{
			// Reading myFavouriteBalades loads the cache if needed, so _myFavouriteBalades is
			// non-null on the next line; Contains compares against the shared Balade instances
			// from baladesFromAllApplications.
			if (myFavouriteBalades.Contains(b))
			{
				return;
			}
			_myFavouriteBalades.Add(b);
			MyBalades myB = new MyBalades(b);
			// The new MyBalades row goes to the main database, and rep is the row count Insert
			// reports. myFavouriteBaladesID is not updated and keeps its earlier contents until
			// Reset.
			int rep = db.Insert(myB, typeof(MyBalades));
			Console.WriteLine("Write a Fav balade : " + rep);
		}

		public void RemoveBaladeFromFavourites(Balade b)
		{
			if (myFavouriteBalades.Contains(b))
			{
				_myFavouriteBalades.Remove(b);
			}
			// The delete runs by b.id even when b was not in the cached list.
			db.Delete<MyBalades>(b.id);
		}

		public bool IsBaladOneOfMyFavourites(Balade b)
		{
			return myFavouriteBalades.Contains(b);
		}

		public void AddPOIToFavourites(POI p)
		{
			// Same pattern as AddBaladeToFavourites, with the MyBalades row built from the POI;
			// myFavouritePOIsID is likewise left unchanged.
			if (myFavouritePOIs.Contains(p))
			{
				return;
			}
			_myFavouritePOIs.Add(p);
			MyBalades myB = new MyBalades(p);
			int rep = db.Insert(myB, typeof(MyBalades));
			Console.WriteLine("Write a Fav balade : " + rep);
		}

		public void RemovePOIFromFavourites(POI p)
		{
			if (myFavouritePOIs.Contains(p))
			{
				_myFavouritePOIs.Remove(p);
			}
			// Deletes the MyBalades row whose primary key equals p.id, as
			// RemoveBaladeFromFavourites does with b.id.
			db.Delete<MyBalades>(p.id);
		}

		public bool IsPOIOneOfMyFavourites(POI p)
		{
			return myFavouritePOIs.Contains(p);
		}
		#endregion

		#region DB UPDATE

		private void DuplicateDatabaseToUpdate()
		{

			// FileMode.Create truncates any staging file left over, so the result is byte-for-byte
			// the current main file. A 5000-byte file is copied as 2048, 2048 and 904 bytes, then
			// Read returns 0 and the loop ends.
			using (BinaryReader r = new BinaryReader(new FileStream(completeDBPath, FileMode.Open, FileAccess.Read)))
			using (BinaryWriter w = new BinaryWriter(new FileStream(CompleteUpdateVersionDBPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None)))
			{
				byte[] buffer = new byte[2048];
				int len = 0;
				while ((len = r.Read(buffer, 0, buffer.Length)) > 0)
				{
					w.Write(buffer, 0, len);
				}

				buffer = null;
			}
		}

		public void ReplaceOldWithUpdatedDatabase()
		{
			// Without an open staging connection nothing has been staged, so the main file is left
			// untouched.
			if (!_isUpdateVersionInitialized)
			{
				return;
			}

			// The update connection is closed, so the next update makes a new copy. The update file
			// is written over the main file in place, and the update file is then deleted.
			_dbUpdate.Close();
			_dbUpdate = null;
			_isUpdateVersionInitialized = false;
			// The main connection _db is neither closed nor reopened here; it stays on the same
			// path while the file's bytes are rewritten beneath it.
			using (BinaryReader r = new BinaryReader(new FileStream(CompleteUpdateVersionDBPath, FileMode.Open, FileAccess.Read)))
			using (BinaryWriter w = new BinaryWriter(new FileStream(CompleteDBPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None)))
			{
				byte[] buffer = new byte[2048];
				int len = 0;
				while ((len = r.Read(buffer, 0, buffer.Length)) > 0)
				{
					w.Write(buffer, 0, len);
				}

				buffer = null;
				System.Threading.Thread.Sleep(0);
			}

			File.Delete(CompleteUpdateVersionDBPath);
		}

		/**
         * Method to update an application object in database.
         */
		public void UpdateApplicationOnDatabase(Application application)
		{
			if (application == null)
			{
				return;
			}

			// A lookup by primary key in the staging file decides between inserting and updating.
			if (dbUpdate.Find<Application>(application.id) == null)
			{
				dbUpdate.InsertOrReplace(application);
			}
			else
			{
				dbUpdate.Update(application);
			}
		}

		public void UpdatePackOnDatabase(Pack p)
		{
			if (p == null)
			{
				return;
			}

			// insert or update Pack
			if (dbUpdate.Find<Pack>(p.id) == null)
			{
				dbUpdate.InsertOrReplace(p);
			}
			else
			{
				dbUpdate.Update(p);
			}

			// insert new illustrations if needed
			if (dbUpdate.Find<Illustration>(p.image_principale_url) == null)
			{
				// The pack's main image url gets at least a bare Illustration row in the staging
				// file, so later lookups by that url find a row.
				dbUpdate.InsertOrReplace(new Illustration(p.image_principale_url));
			}
		}

		public void UpdateBaladeOnDatabase(Balade b)
		{
			// Staging-file variant; UpdateBaladeOnAppDatabase below runs the same steps against
			// the main file.
			UpdateBalade(b, dbUpdate);
		}

		public void UpdateBaladeOnAppDatabase(Balade b)
		{
			UpdateBalade(b, db);
		}

		/// <summary>
		/// Works on whichever connection is passed in: inserts or updates the balade by primary
		/// key, then gives each of its four illustration urls that is set a bare Illustration row
		/// when none exists, so later lookups by url find a row.
		/// </summary>
		public void UpdateBalade(Balade b, SQLiteConnection database)
		{
			if (b == null)
			{
				return;
			}

			// insert or update Balade
			if (database.Find<Balade>(b.id) == null)
			{
				database.InsertOrReplace(b);
			}
			else
			{
				database.Update(b);
			}

			// insert new illustrations if needed
			if (b.illustration_avant_achat_url != null && database.Find<Illustration>(b.illustration_avant_achat_url) == null)
			{
				database.InsertOrReplace(new Illustration(b.illustration_avant_achat_url));
			}

			if (b.illustration_image_principale_url != null && database.Find<Illustration>(b.illustration_image_principale_url) == null)
			{
				database.InsertOrReplace(new Illustration(b.illustration_image_principale_url));
			}

			if (b.illustration_image_miniature_url != null && database.Find<Illustration>(b.illustration_image_miniature_url) == null)
			{
				database.InsertOrReplace(new Illustration(b.illustration_image_miniature_url));
			}

			if (b.illustration_carrousel_url != null && database.Find<Illustration>(b.illustration_carrousel_url) == null)
			{
				database.InsertOrReplace(new Illustration(b.illustration_carrousel_url));
			}
		}

		public void UpdatePOIOnDatabase(POI p)
		{
			UpdatePOI(p, dbUpdate);
		}

		public void UpdatePOIOnAppDatabase(POI p)
		{
			UpdatePOI(p, db);
		}

		/// <summary>
		/// Same insert-or-update and illustration steps as UpdateBalade, on the connection passed
		/// in.
		/// </summary>
		public void UpdatePOI(POI p, SQLiteConnection database)
		{
			if (p == null)
			{
				return;
			}

			// insert or update POI
			if (database.Find<POI>(p.id) == null)
			{
				database.InsertOrReplace(p);
			}
			else
			{
				database.Update(p);
			}

			// insert new illustrations if needed
			if (database.Find<Illustration>(p.illustration_avant_achat_url) == null)
			{
				database.InsertOrReplace(new Illustration(p.illustration_avant_achat_url));
			}

			if (database.Find<Illustration>(p.illustration_image_principale_url) == null)
			{
				database.InsertOrReplace(new Illustration(p.illustration_image_principale_url));
			}

			if (database.Find<Illustration>(p.illustration_image_miniature_url) == null)
			{
				database.InsertOrReplace(new Illustration(p.illustration_image_miniature_url));
			}

			if (database.Find<Illustration>(p.illustration_image_carrousel_url) == null)
			{
				database.InsertOrReplace(new Illustration(p.illustration_image_carrousel_url));
			}
		}

		public void UpdateSponsorOnDatabase(Sponsor s)
		{
			if (s == null)
			{
				return;
			}

			// Insert-or-update in the staging file, followed by a bare Illustration row for the
			// miniature url.
			if (dbUpdate.Find<Sponsor>(s.id) == null)
			{
				dbUpdate.InsertOrReplace(s);
			}
			else
			{
				dbUpdate.Update(s);
			}

			if (dbUpdate.Find<Illustration>(s.illustration_image_miniature_url) == null)
			{
				dbUpdate.InsertOrReplace(new Illustration(s.illustration_image_miniature_url));
			}

			if (dbUpdate.Find<Illustration>(s.illustration_image_miniature_url) == null)
			{
				dbUpdate.InsertOrReplace(new Illustration(s.illustration_image_miniature_url));
			}
		}

		public void UpdateApplicationHasPackOnDatabase(Application a, List<Application_has_Pack> a_h_ps)
		{
			// The application's link rows are deleted first, then each input row for this
			// application is re-added. Rows for other applications are skipped, and a row already
			// present is not inserted again, so [(1,7),(1,7),(2,8)] with a.id 1 ends with a single
			// (1,7).
			dbUpdate.Execute("DELETE FROM Application_has_Pack WHERE id_application == ? ", a.id);
			foreach (var item in a_h_ps)
			{
				if (a.id != item.id_application)
				{
					continue;
				}
				UpdateApplicationHasPackOnDatabase(item);
			}
		}

		private void UpdateApplicationHasPackOnDatabase(Application_has_Pack a_h_p)
		{
			// Matched with LIKE on the ids as text; with no wildcard characters in them, this acts
			// as an equality test on the digits.
			var query = dbUpdate.Query<Application_has_Pack>("select * from Application_has_Pack where id_application like ? AND id_pack like ?", a_h_p.id_application.ToString(), a_h_p.id_pack.ToString());
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(a_h_p);
			}
		}

		public void UpdateApplicationHasOtherPackOnDatabase(Application a, List<Application_has_OtherPack> a_h_ps)
		{
			dbUpdate.Execute("DELETE FROM Application_has_OtherPack WHERE id_application == ? ", a.id);

			foreach (Application_has_OtherPack item in a_h_ps)
			{
				if (a.id != item.id_application)
				{
					continue;
				}
				UpdateApplicationHasOtherPackOnDatabase(item);
			}
		}

		private void UpdateApplicationHasOtherPackOnDatabase(Application_has_OtherPack a_h_p)
		{
			var query = dbUpdate.Query<Application_has_OtherPack>("SELECT * FROM Application_has_OtherPack WHERE id_application LIKE ? AND id_pack LIKE ?", a_h_p.id_application, a_h_p.id_pack);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(a_h_p); ;
			}
		}

		public void UpdateEspaceSponsorOnDatabase(Espace_Sponsor e_s)
		{
			// Plain INSERT with no existence check, so each call appends another row.
			dbUpdate.Execute("INSERT INTO Espace_Sponsor(sponsor_id, espace) VALUES (?, ?);", e_s.sponsor, e_s.type_affichage);
		}

		public void UpdateApplicationHasSponsorOnDatabase(Application a, List<Sponsor_has_Application> a_h_ss)
		{
			dbUpdate.Execute("DELETE FROM Sponsor_has_Application WHERE id_application == ? ", a.id);
			foreach (var item in a_h_ss)
			{
				if (a.id != item.id_application)
				{
					continue;
				}
				UpdateApplicationHasSponsorOnDatabase(item);
			}
		}

		private void UpdateApplicationHasSponsorOnDatabase(Sponsor_has_Application a_h_s)
		{
			var query = dbUpdate.Query<Sponsor_has_Application>("select * from Sponsor_has_Application where id_application == ? AND id_sponsor == ?", a_h_s.id_application, a_h_s.id_sponsor);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(a_h_s);
			}
		}

		public void UpdatePackHasBaladeOnDatabase(Pack p, List<Pack_has_Balade> p_h_balades)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_Balade WHERE id_pack == ? ", p.id);
			foreach (var item in p_h_balades)
			{
				if (p.id != item.id_pack)
				{
					continue;
				}
				UpdatePackHasBaladeOnDatabase(item);
			}
		}

		/// <summary>
		/// Takes bare balade ids and builds the link rows from the pack; a repeated id is stored
		/// once, because each insert is checked against the staging file first.
		/// </summary>
		public void UpdatePackHasBaladeOnDatabase(Pack p, List<int> balades)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_Balade WHERE id_pack == ? ", p.id);
			foreach (int b in balades)
			{
				Pack_has_Balade p_h_b = new Pack_has_Balade(p, b);
				UpdatePackHasBaladeOnDatabase(p_h_b);
			}
		}



		private void UpdatePackHasBaladeOnDatabase(Pack_has_Balade p_h_b)
		{
			var query = dbUpdate.Query<Pack_has_Balade>("select * from Pack_has_Balade where id_pack == ? AND id_balade == ?", p_h_b.id_pack, p_h_b.id_balade);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(p_h_b);
			}
		}

		public void UpdatePackHasPOIOnDatabase(Pack p, List<Pack_has_POI> p_h_pois)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_POI WHERE id_pack == ? ", p.id);
			foreach (var item in p_h_pois)
			{
				if (p.id != item.id_pack)
				{
					continue;
				}
				UpdatePackHasPOIOnDatabase(item);
			}
		}

		public void UpdatePackHasPOIOnDatabase(Pack p, List<int> pois)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_POI WHERE id_pack == ? ", p.id);
			foreach (int poiId in pois)
			{
				Pack_has_POI p_h_p = new Pack_has_POI(p, poiId);
				UpdatePackHasPOIOnDatabase(p_h_p);
			}
		}

		private void UpdatePackHasPOIOnDatabase(Pack_has_POI p_h_p)
		{
			var query = dbUpdate.Query<Pack_has_POI>("select * from Pack_has_POI where id_pack == ? AND id_poi == ?", p_h_p.id_pack, p_h_p.id_poi);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(p_h_p);
			}
		}

		public void UpdatePackHasEspaceSponsorOnDatabase(Pack p, List<Pack_has_Espace_Sponsor> p_h_spaces)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_Espace_Sponsor WHERE id_pack == ? ", p.id);
			foreach (Pack_has_Espace_Sponsor item in p_h_spaces)
			{
				if (p.id != item.id_pack)
				{
					continue;
				}
				UpdatePackHasEspaceSponsorOnDatabase(item);
			}
		}

		private void UpdatePackHasEspaceSponsorOnDatabase(Pack_has_Espace_Sponsor p_h_s)
		{
			var query = dbUpdate.Query<Pack_has_Espace_Sponsor>("select * from Pack_has_Espace_Sponsor where id_pack == ? AND id_espace_sponsor == ?", p_h_s.id_pack, p_h_s.id_espace_sponsor);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(p_h_s);
			}
		}

		public void UpdateBaladeHasIllustrationOnDatabase(Balade b, List<Balade_has_Illustration> b_h_ills)
		{
			dbUpdate.Execute("DELETE FROM Balade_has_Illustration WHERE id_balade == ? ", b.id);
			foreach (var item in b_h_ills)
			{
				if (b.id != item.id_balade)
				{
					continue;
				}
				UpdateBaladeHasIllustrationOnDatabase(item);
			}
		}

		private void UpdateBaladeHasIllustrationOnDatabase(Balade_has_Illustration b_h_i)
		{
			var query = dbUpdate.Query<Balade_has_Illustration>("select * from Balade_has_Illustration where id_balade == ? AND url_illustration == ?", b_h_i.id_balade, b_h_i.url_illustration);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(b_h_i);
			}
			// Runs for every row, inserted or not, so the referenced Illustration exists in the
			// staging file.
			InsertIllustrationOnDatabase(b_h_i.url_illustration);
		}


		private Illustration InsertIllustrationOnDatabase(string url)
		{
			return InsertIllustrationOnDatabase(url, true);

		}

		/// <summary>
		/// duringNormalUpdate selects the staging file when true and the main file when false; the
		/// one-argument overload always passes true.
		/// </summary>
		private Illustration InsertIllustrationOnDatabase(string url, bool duringNormalUpdate)
		{


			SQLiteConnection selectedDatabase = dbUpdate;
			if (!duringNormalUpdate)
			{
				selectedDatabase = db;
			}


			if (selectedDatabase.Find<Illustration>(url) == null)
			{
				selectedDatabase.InsertOrReplace(new Illustration(url));
			}

			// Read back after the insert, so the caller gets the stored row.
			return selectedDatabase.Find<Illustration>(url);


		}

		public void UpdateBaladeHasPOIOnDatabase(Balade b, List<Balade_Has_POI> b_h_pois)
		{
			// SQLite matches table names without regard to case, so Balade_has_POI here and
			// Balade_Has_POI in the queries name the same table.
			dbUpdate.Execute("DELETE FROM Balade_has_POI WHERE id_balade == ? ", b.id);
			foreach (var item in b_h_pois)
			{
				if (b.id != item.id_balade)
				{
					continue;
				}
				UpdateBaladeHasPOIOnDatabase(item);
			}
		}

		public void UpdateBaladeHasPOIOnDatabase(POI p, List<Balade_Has_POI> b_h_pois)
		{
			// Clears by POI rather than by balade, then re-adds only the input rows for this POI.
			dbUpdate.Execute("DELETE FROM Balade_has_POI WHERE id_poi == ? ", p.id);
			foreach (var item in b_h_pois)
			{
				if (p.id != item.id_poi)
				{
					continue;
				}
				UpdateBaladeHasPOIOnDatabase(item);
			}
		}

		private void UpdateBaladeHasPOIOnDatabase(Balade_Has_POI b_h_p)
		{
			var query = dbUpdate.Query<Balade_Has_POI>("select * from Balade_Has_POI where id_balade == ? AND id_poi == ?", b_h_p.id_balade, b_h_p.id_poi);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(b_h_p);
			}
		}

		public void UpdateBaladeHasActiviteOnDatabase(Balade b, List<Balade_has_Activite> b_h_acts)
		{
			dbUpdate.Execute("DELETE FROM Balade_has_Activite WHERE id_balade == ? ", b.id);
			foreach (var item in b_h_acts)
			{
				if (b.id != item.id_balade)
				{
					continue;
				}
				UpdateBaladeHasActiviteOnDatabase(item);
			}
		}

		private void UpdateBaladeHasActiviteOnDatabase(Balade_has_Activite b_h_a)
		{
			var query = dbUpdate.Query<Balade_has_Activite>("select * from Balade_has_Activite where id_balade == ? AND activite == ?", b_h_a.id_balade, b_h_a.activite);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(b_h_a);
			}
		}

		public void UpdateBaladeHasEspaceSponsorOnDatabase(Balade b, List<Balade_Has_Espace_Sponsor> b_h_spaces)
		{
			dbUpdate.Execute("DELETE FROM Balade_has_Espace_Sponsor WHERE id_balade == ? ", b.id);
			foreach (Balade_Has_Espace_Sponsor item in b_h_spaces)
			{
				if (b.id != item.id_balade)
				{
					continue;
				}
				UpdateBaladeHasEspaceSponsorOnDatabase(item);
			}
		}

		private void UpdateBaladeHasEspaceSponsorOnDatabase(Balade_Has_Espace_Sponsor b_h_s)
		{
			var query = dbUpdate.Query<Balade_Has_Espace_Sponsor>("select * from Balade_Has_Espace_Sponsor where id_balade == ? AND id_espace_sponsor == ?", b_h_s.id_balade, b_h_s.id_espace_sponsor);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(b_h_s);
			}
		}

		public void UpdateBaladeHasEnvironnementOnDatabase(Balade b, List<Balade_Has_Environnement> b_h_envs)
		{
			dbUpdate.Execute("DELETE FROM Balade_has_Environnement WHERE id_balade == ? ", b.id);
			foreach (Balade_Has_Environnement item in b_h_envs)
			{
				if (b.id != item.id_balade)
				{
					continue;
				}
				UpdateBaladeHasEnvironnementOnDatabase(item);
			}
		}

		private void UpdateBaladeHasEnvironnementOnDatabase(Balade_Has_Environnement b_h_e)
		{
			var query = dbUpdate.Query<Balade_Has_Environnement>("select * from Balade_Has_Environnement where id_balade == ? AND id_environnement == ?", b_h_e.id_balade, b_h_e.id_environnement);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(b_h_e);
			}
		}

		public void UpdatePOIHasIllustrationOnDatabase(POI p, List<POI_has_Illustration> p_h_ills)
		{
			dbUpdate.Execute("DELETE FROM POI_has_Illustration WHERE id_poi == ? ", p.id);
			foreach (var item in p_h_ills)
			{
				if (p.id != item.id_poi)
				{
					continue;
				}
				UpdatePOIHasIllustrationOnDatabase(item);
			}
		}

		private void UpdatePOIHasIllustrationOnDatabase(POI_has_Illustration p_h_i)
		{
			var query = dbUpdate.Query<POI_has_Illustration>("select * from POI_has_Illustration where id_poi == ? AND url_illustration == ?", p_h_i.id_poi, p_h_i.url_illustration);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(p_h_i);
			}
			InsertIllustrationOnDatabase(p_h_i.url_illustration);
		}

		public void UpdatePOIHasEspaceSponsorOnDatabase(POI p, List<POI_Has_Espace_Sponsor> p_h_spaces)
		{
			dbUpdate.Execute("DELETE FROM POI_has_Espace_Sponsor WHERE id_poi == ? ", p.id);
			foreach (POI_Has_Espace_Sponsor item in p_h_spaces)
			{
				if (p.id != item.id_poi)
				{
					continue;
				}
				UpdatePOIHasEspaceSponsorOnDatabase(item);
			}
		}

		private void UpdatePOIHasEspaceSponsorOnDatabase(POI_Has_Espace_Sponsor p_h_s)
		{
			var query = dbUpdate.Query<POI_Has_Espace_Sponsor>("select * from POI_Has_Espace_Sponsor where id_poi == ? AND id_espace_sponsor == ?", p_h_s.id_poi, p_h_s.id_espace_sponsor);
			if (query.Count == 0)
			{
				dbUpdate.InsertOrReplace(p_h_s);
			}
		}

		/// <summary>
		/// Same delete-then-add as UpdateApplicationHasPackOnDatabase, but the rows are gathered
		/// and written by one InsertAll. The existence check runs before anything is inserted, so a
		/// row repeated in the input passes it each time and is written once per repeat.
		/// </summary>
		public void UpdateApplicationHasPack(Application application, List<Application_has_Pack> ahpItems)
		{
			dbUpdate.Execute("DELETE FROM Application_has_Pack WHERE id_application == ? ", application.id);
			List<Application_has_Pack> valuesToAdd = new List<Application_has_Pack>();
			string query = "SELECT * FROM Application_has_Pack WHERE id_application == ? AND id_pack == ?";


			foreach (Application_has_Pack ahp in ahpItems)
			{
				var result = dbUpdate.Query<Application_has_Pack>(query, ahp.id_application, ahp.id_pack);
				if (application.id == ahp.id_application && result.Count == 0)
				{
					valuesToAdd.Add(ahp);
				}
			}
			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdateApplicationHasOtherPack(Application application, List<Application_has_OtherPack> ahopItems)
		{
			dbUpdate.Execute("DELETE FROM Application_has_OtherPack WHERE id_application == ? ", application.id);
			List<Application_has_OtherPack> valuesToAdd = new List<Application_has_OtherPack>();
			string query = "SELECT * FROM Application_has_OtherPack WHERE id_application == ? AND id_pack == ?";


			foreach (Application_has_OtherPack ahp in ahopItems)
			{
				var result = dbUpdate.Query<Application_has_OtherPack>(query, ahp.id_application, ahp.id_pack);
				if (application.id == ahp.id_application && result.Count == 0)
				{
					valuesToAdd.Add(ahp);
				}
			}
			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdateApplicationHasSponsor(Application application, List<Sponsor_has_Application> ahsItems)
		{

			dbUpdate.Execute("DELETE FROM Sponsor_has_Application WHERE id_application == ? ", application.id);
			List<Sponsor_has_Application> valuesToAdd = new List<Sponsor_has_Application>();
			string query = "SELECT * FROM Sponsor_has_Application WHERE id_application == ? AND id_sponsor == ?";


			foreach (Sponsor_has_Application ahs in ahsItems)
			{
				var result = dbUpdate.Query<Sponsor_has_Application>(query, ahs.id_application, ahs.id_sponsor);

				if (application.id == ahs.id_application && result.Count == 0)
				{
					valuesToAdd.Add(ahs);
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdateBaladeHasActivite(Balade balade, List<Balade_has_Activite> bhaItems)
		{
			dbUpdate.Execute("DELETE FROM Balade_has_Activite WHERE id_balade == ? ", balade.id);
			List<Balade_has_Activite> valuesToAdd = new List<Balade_has_Activite>();
			string query = "SELECT * FROM Balade_has_Activite WHERE id_balade == ? AND activite == ?";


			foreach (Balade_has_Activite bha in bhaItems)
			{
				var result = dbUpdate.Query<Balade_has_Activite>(query, bha.id_balade, bha.activite);



				if (balade.id == bha.id_balade && result.Count == 0)
				{
					valuesToAdd.Add(bha);
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdateBaladeHasPOI(Balade balade, List<Balade_Has_POI> bhpItems)
		{
			dbUpdate.Execute("DELETE FROM Balade_Has_POI WHERE id_balade == ? ", balade.id);
			List<Balade_Has_POI> valuesToAdd = new List<Balade_Has_POI>();
			string query = "SELECT * FROM Balade_Has_POI WHERE id_balade == ? AND id_poi == ?";


			foreach (Balade_Has_POI bhp in bhpItems)
			{
				var result = dbUpdate.Query<Balade_Has_POI>(query, bhp.id_balade, bhp.id_poi);



				if (balade.id == bhp.id_balade && result.Count == 0)
				{
					valuesToAdd.Add(bhp);
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdateBaladeHasPOI(POI poi, List<Balade_Has_POI> bhpItems)
		{
			dbUpdate.Execute("DELETE FROM Balade_Has_POI WHERE id_poi == ? ", poi.id);
			List<Balade_Has_POI> valuesToAdd = new List<Balade_Has_POI>();
			string query = "SELECT * FROM Balade_Has_POI WHERE id_balade == ? AND id_poi == ?";


			foreach (Balade_Has_POI bhp in bhpItems)
			{
				var result = dbUpdate.Query<Balade_Has_POI>(query, bhp.id_balade, bhp.id_poi);



				if (poi.id == bhp.id_poi && result.Count == 0)
				{
					valuesToAdd.Add(bhp);
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdatePackHasPOI(Pack pack, List<int> poisIds)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_POI WHERE id_pack == ? ", pack.id);
			List<Pack_has_POI> valuesToAdd = new List<Pack_has_POI>();
			string query = "SELECT * FROM Pack_has_POI WHERE id_pack == ? AND id_poi == ?";


			foreach (int poiId in poisIds)
			{
				// The check uses pack.id rather than a row's own id, because the input is bare POI
				// ids.
				var result = dbUpdate.Query<Pack_has_POI>(query, pack.id, poiId);

				if (result.Count == 0)
				{
					valuesToAdd.Add(new Pack_has_POI(pack, poiId));
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdatePackHasBalade(Pack pack, List<int> baladesIds)
		{
			dbUpdate.Execute("DELETE FROM Pack_has_Balade WHERE id_pack == ? ", pack.id);
			List<Pack_has_Balade> valuesToAdd = new List<Pack_has_Balade>();
			string query = "SELECT * FROM Pack_has_Balade WHERE id_pack == ? AND id_balade == ?";


			foreach (int baladeId in baladesIds)
			{
				var result = dbUpdate.Query<Pack_has_Balade>(query, pack.id, baladeId);

				// result is also tested for null before its count is read.
				if (result != null && result.Count == 0)
				{
					valuesToAdd.Add(new Pack_has_Balade(pack, baladeId));
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdateBaladeHasIllustration(Balade balade, List<Balade_has_Illustration> bhiItems)
		{
			dbUpdate.Execute("DELETE FROM Balade_has_Illustration WHERE id_balade == ? ", balade.id);
			List<Balade_has_Illustration> valuesToAdd = new List<Balade_has_Illustration>();
			string query = "SELECT * FROM Balade_has_Illustration WHERE id_balade == ? AND url_illustration == ?";

			foreach (Balade_has_Illustration bhi in bhiItems)
			{
				var result = dbUpdate.Query<Balade_has_Illustration>(query, bhi.id_balade, bhi.url_illustration);
				// Rows for other balades are skipped entirely, including their Illustration rows.
				if (balade.id == bhi.id_balade)
				{
					if (result.Count == 0)
					{
						valuesToAdd.Add(bhi);
					}

					InsertIllustrationOnDatabase(bhi.url_illustration);
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void UpdatePOIHasIllustration(POI poi, List<POI_has_Illustration> phiItems)
		{
			dbUpdate.Execute("DELETE FROM POI_has_Illustration WHERE id_poi == ? ", poi.id);
			List<POI_has_Illustration> valuesToAdd = new List<POI_has_Illustration>();
			string query = "SELECT * FROM POI_has_Illustration WHERE id_poi == ? AND url_illustration == ?";


			foreach (POI_has_Illustration phi in phiItems)
			{
				var result = dbUpdate.Query<POI_has_Illustration>(query, phi.id_poi, phi.url_illustration);
				if (poi.id == phi.id_poi)
				{
					if (result.Count == 0)
					{
						valuesToAdd.Add(phi);
					}

					InsertIllustrationOnDatabase(phi.url_illustration);
				}
			}

			dbUpdate.InsertAll(valuesToAdd);
		}

		public void RemoveApplicationOnDatabase(Application app) {
			// Deletes from the main file, not the staging one; cached lists keep the object until
			// Reset.
			db.Delete<Application>(app.id);
		}

		private List<Application> GetApplications() {
			return db.Table<Application>().ToList<Application>();
		}

		public Application GetApplication(string AppName) {
			// Get throws when no application has that name, unlike the Find that MainApplication
			// uses.
			return db.Get<Application>(a => a.name == AppName);
		}

		public void RemovePackOnDatabase(Pack p) {
			db.Delete<Pack>(p.id);
		}

		public void RemoveBaladeOnDatabase(Balade b) {
			db.Delete<Balade>(b.id);
		}

		public void RemovePOIOnDatabase(POI p) {
			db.Delete<POI>(p.id);
		}
		#endregion
	}
}
