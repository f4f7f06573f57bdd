/*
 * Keeps local content (applications, packs, balades, POIs, sponsors) in step with a remote JSON
 * API, and keeps the installed version and the last update date in small key=value files.
 * AskForUpdates compares the stored date with today; if they differ, it runs StartUpdates on a new
 * thread. For each category, StartUpdates builds a query with ConstructRequest, fetches it with
 * LaunchRequest, deserializes it with ReceiveJSONUpdate and writes it through DatabaseManager,
 * then fetches full ID lists and deletes local rows the server no longer lists. The fields
 * nbchangesFound and requestFailed collect results across those steps and decide whether the date
 * file is rewritten. Separate async methods read and post ratings and comments for single balades
 * and POIs.
 */
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Graphics;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace telverio
{
	/// <summary>
	/// Used as a singleton through Instance; several members reach the shared object through
	/// _instance, so Instance must have been read before they run.
	/// </summary>
	public class VersionManager
	{
		/// <summary>
		/// Assigned by the Instance getter before GetLocalVersion runs there, because
		/// GetLocalVersion can reach UpdateVersionConfigFile, which dereferences _instance.
		/// </summary>
		static VersionManager _instance = null;
		/// <summary>
		/// Set only in AskForUpdates: true when the stored update date differs from today's
		/// yyyyMMdd string.
		/// </summary>
		bool update = true;

		/// <summary>
		/// Two-part version "release.subrelease" ordered numerically, first by release and then by
		/// subrelease.
		/// </summary>
		public class Version : IComparable
		{
			public int release = 0;
			public int subrelease = 0;

			public string error = string.Empty;

			/// <summary>
			/// A null string leaves 0.0 with no error. Parts after the second dot are ignored, so
			/// "2.5.9" becomes 2.5. Any failure is recorded in error and does not throw.
			/// </summary>
			public Version(string version)
			{
				if (version == null)return;
				char[] delimiterChars = { '.' };
				string[] split = version.Split(delimiterChars);

				// A string with no dot, such as "3", stops here with release and subrelease still
				// 0.
				if (split.Length < 2)
				{
					error = "Invalid string";
					return;
				}

				// On failure TryParse writes 0 into the field, so "x.4" ends as 0.0 with error
				// set, because the return comes before subrelease is read.
				bool parsed = Int32.TryParse(split[0], out release);
				if (parsed == false)
				{
					error = "Invalid string : number is expected as release.";
					return;
				}

				parsed = Int32.TryParse(split[1], out subrelease);
				if (parsed == false)
				{
					error = "Invalid string : number is expected as release.";
					return;
				}
			}

			/// <summary>
			/// Returns 1 when o is null, so any version sorts above null. A non-Version argument
			/// throws InvalidCastException at the cast. Numbers are compared as integers, not text:
			/// 2.3 against 2.10 has equal releases, then 10 &gt; 3 gives -1.
			/// </summary>
			public int CompareTo(Object o)
			{
				if (o == null)
				{
					return 1;
				}

				VersionManager.Version v = (VersionManager.Version)o;

				if (v.release > release)
				{
					return -1;
				}

				if (release > v.release)
				{
					return 1;
				}

				if (v.subrelease > subrelease)
				{
					return -1;
				}

				if (subrelease > v.subrelease)
				{
					return 1;
				}

				return 0;
			}


			/// <summary>
			/// Prints the parsed numbers, so leading zeros are lost: "02.05" comes back as "2.5".
			/// IsVersionOutOfDate writes this form to the version file.
			/// </summary>
			public override string ToString()
			{
				return string.Format ("{0}.{1}", release, subrelease);
			}
		}


		/// <summary>
		/// Set to true at the start of StartUpdates and never reset in this class, so after one run
		/// every later AskForUpdates returns at once.
		/// </summary>
		public bool _isUpToDated;
		/// <summary>
		/// Filled by GetLocalVersion, both at first access through Instance and after each write of
		/// the version file.
		/// </summary>
		Version _currentVersion;
		/// <summary>
		/// Lazy cache behind lastUpdateDate; empty means the file or config has not been read yet.
		/// </summary>
		private string _lastUpdateDate = string.Empty;
		/// <summary>
		/// Lazy cache behind AppStatus; empty means not computed yet.
		/// </summary>
		private string _appStatus = string.Empty;

		public VersionManager()
		{
		}
		/// <summary>
		/// Name of the version file. Only one specific package, running under a default locale
		/// whose display language is not the French name tested here, gets a separate English file.
		/// Every other case shares the default name.
		/// </summary>
		static string LAST_INSTALLED_VERSION_FILE_NAME{
			get{
				string fileName = "version.cfg";
				string _packageName = Main.mainActivity.PackageName;
				// Uses the JVM default Locale display name, so the test depends on the exact
				// spelling and accent returned by the device.
				if (Java.Util.Locale.Default.DisplayLanguage != "français" && _packageName == "dalmetro.sebalader")
				{ // do not use resource.getconfiguration.language {
					fileName = "version_en.cfg";
				}

				return fileName;
			}
		}
		/// <summary>
		/// Name of the last-update-date file, split by language with the same package and locale
		/// rule as the version file.
		/// </summary>
		static string LASTDATE_UPDATE_FILE_NAME{
			get{
				string fileName = "updatedate.cfg";
				string _packageName = Main.mainActivity.PackageName;
				if (Java.Util.Locale.Default.DisplayLanguage != "français" && _packageName == "dalmetro.sebalader")
				{ // do not use resource.getconfiguration.language {
					fileName = "updatedate_en.cfg";
				}

				return fileName;
			}
		}
		const string SERVER = "203.0.113.50";
		/// <summary>
		/// Base address for every query built by ConstructRequest and for the POST endpoints.
		/// </summary>
		const string API_SERVER_ADD = "http://content.example/try/api";
		/// <summary>
		/// Appended only by the date overload of ConstructRequest, so only the "changes since"
		/// queries carry it.
		/// </summary>
		const string MODE = "&mode=1";

		/// <summary>
		/// The first read creates the object and loads the local version. If the version file does
		/// not exist yet, that load also creates it.
		/// </summary>
		public static VersionManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// Assigned before the next line because GetLocalVersion may call
					// UpdateVersionConfigFile, which uses _instance.
					_instance = new VersionManager();
					_instance._currentVersion = _instance.GetLocalVersion();
				}
				return _instance;
			}
		}
		public VersionManager.Version CurrentVersion
		{
			get
			{
				return _currentVersion;
			}
		}

		public void Initialize()
		{
		}

		/// <summary>
		/// Reads the date once and caches it. UpdateDateConfigFile later writes a new date to disk
		/// but does not clear this cache, so within one process the old value is kept.
		/// </summary>
		string lastUpdateDate
		{
			get{
				if (string.IsNullOrEmpty(_lastUpdateDate))
				{
					_lastUpdateDate = GetlastUpdateDate();
				}
				return _lastUpdateDate;
			}
		}
		/// <summary>
		/// Computed once from Main.ApplicationStatus; an empty result is recomputed on the next
		/// read.
		/// </summary>
		public string AppStatus
		{
			get
			{
				if (string.IsNullOrEmpty(_appStatus))
				{ 
					
					_appStatus = Main.getObjectStatusString(Main.ApplicationStatus);
				}
				return _appStatus;
			}
		}

		/// <summary>
		/// Returns early when an update already ran in this process, or when the stored date equals
		/// today. Otherwise it starts the whole download and sync pass on a background thread, so
		/// the caller is not blocked by the synchronous web requests.
		/// </summary>
		public void AskForUpdates()
		{
			// Reads _instance rather than this, so it relies on Instance having been created.
			if (_instance._isUpToDated)
			{
				UIManager.Instance.SetInfosText("L'application est à jour");
				return;
			}
			// A plain string comparison with today's yyyyMMdd. Any stored value in another format
			// never matches, so it always triggers an update.
			update = !lastUpdateDate.Equals(System.DateTime.Now.ToString("yyyyMMdd"));
			if (!update)
			{
				UIManager.Instance.SetInfosText("L'application est à jour");
				return;
			}

			System.Console.WriteLine("########################################");
			System.Console.WriteLine("##########   AskForUpdates   ###########");
			System.Console.WriteLine("########################################");

			// A plain thread with no handle kept. Completion is reported only through
			// Main.EndOfUpdate and the info text set at the end of StartUpdates.
			System.Threading.Thread thread = new System.Threading.Thread(StartUpdates);
			thread.Start();
		}

		/// <summary>
		/// The order is fixed: first fetch and write changed items of each category, then fetch
		/// full ID lists and delete local rows missing from them, then swap the updated database
		/// in. Each step has its own try, so one failing category does not stop the others; the
		/// failure only sets hasError.
		/// </summary>
		private void StartUpdates()
		{
			// Set before any network work, so a second AskForUpdates during this run returns at
			// once.
			_isUpToDated = true;
			bool hasError = false;
			// Cleared here because LaunchRequest sets it on any failed request during this run; it
			// is checked before the date file is written.
			requestFailed = false;

			try
			{
				AskForUpdateApplications();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  UPdate Application " + e);
				hasError = true;
			}

			try
			{
				AskForUpdatePacks();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  UPdate packs " + e);
				hasError = true;
			}

			// For one specific package the balade update step is skipped. The balade removal step
			// further down still runs.
			bool _removeBalades = false;
			String _packageName = Main.mainActivity.PackageName;
			if (_packageName == "archives.sebalader")
			{
				_removeBalades = true;
			}

			if (_removeBalades)
			{
				System.Console.WriteLine("DON'T UPATE BALADES");
			}
			else {
				try
				{
					AskForUpdateBalades();
				}
				catch(Exception e)
				{
					System.Console.WriteLine("Error in  UPdate Balades " + e);
					hasError = true;
				}
			}


			try
			{
				AskForUpdatePOIs();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  UPdate POIS " + e);
				hasError = true;
			}

			try
			{
				AskForUpdateSponsors();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  Update Sponsors " + e);
				hasError = true;
			}

			// The removal passes run after the update passes, so rows just written are checked
			// against the full server list in the same database.
			try
			{
				AskForAllPacks();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  Should we remove Packs " + e);
				hasError = true;
			}

			try
			{
				AskForAllBalades();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  Should we remove Balades " + e);
				hasError = true;
			}

			try
			{
				AskForAllPOIs();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  Should we remove POIs " + e);
				hasError = true;
			}

			try
			{
				AskForAllSponsors();
			}catch(Exception e)
			{
				System.Console.WriteLine("Error Should we remove Sponsors " + e);
				hasError = true;
			}



			// ReplaceOldWithUpdatedDatabase always runs. The date file is written only when
			// something changed and no step or request failed, so a partial run is retried on the
			// next launch. EndOfUpdate is still called when changes were found despite errors.
			try
			{
				DatabaseManager.Instance.ReplaceOldWithUpdatedDatabase();

				if (nbchangesFound > 0)
				{
					if(!hasError && !requestFailed)
						UpdateDateConfigFile();
					Main.EndOfUpdate();
				}
			}catch(Exception e)
			{
				System.Console.WriteLine("Error in  FINNALY, COPY DB BACK WITH UPDATED " + e);
			}

			UIManager.Instance.SetInfosText("L'application est à jour");
		}


		/// <summary>
		/// With an application ID set, it fetches that single application with getAppli. With ID 0,
		/// it fetches every application changed since the last update date.
		/// </summary>
		private void AskForUpdateApplications()
		{
			int _id = Main.ApplicationID;
			if (_id != 0)
			{
				string _request = API_SERVER_ADD + @"/?json=getAppli&id=" + _id;
				string _resultJSON = LaunchRequest(_request);
				ReceiveApplication(_resultJSON);
				_resultJSON = string.Empty;

			}
			else {
				
				string _request = ConstructRequest("getAppliUpdate",lastUpdateDate);
				System.Console.WriteLine(_request);
				string _resultJSON = LaunchRequest(_request);
				ReceiveUpdateApplications(_resultJSON);
				_resultJSON = string.Empty;
			}
		}
		/// <summary>
		/// Uses the name-only overload, so no date or mode is sent; appli_id is added when the
		/// application ID is non-zero.
		/// </summary>
		private void AskForAllApplications()
		{
			string _request = ConstructRequest("getAppliUpdate");
			string _resultJSON = LaunchRequest(_request);
			ReceiveAllApplications(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// The date overload adds date, mode and appli_id, asking only for packs changed since
		/// lastUpdateDate.
		/// </summary>
		private void AskForUpdatePacks()
		{
			string _request = ConstructRequest("getPackUpdate",lastUpdateDate);
			string _resultJSON = LaunchRequest(_request);
			ReceiveUpdatePacks(_resultJSON);
			_resultJSON = string.Empty;
		}

		/// <summary>
		/// Passing true selects the bool overload with no_appid set, so the query carries neither
		/// date nor appli_id. The reply is the ID list used by ReceiveAllPacks to delete local
		/// packs.
		/// </summary>
		private void AskForAllPacks()
		{
			string _request = ConstructRequest("getPackUpdate", true);
			string _resultJSON = LaunchRequest(_request);
			ReceiveAllPacks(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// Same "changes since" pattern as packs; the query is also logged.
		/// </summary>
		private void AskForUpdateBalades()
		{
			string _request = ConstructRequest("getBaladeUpdate",lastUpdateDate);
			System.Console.WriteLine(_request);
			string _resultJSON = LaunchRequest(_request);
			ReceiveUpdateBalades(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// Same ID-list query as AskForAllPacks, for balades.
		/// </summary>
		private void AskForAllBalades()
		{
			string _request = ConstructRequest("getBaladeUpdate", true);
			string _resultJSON = LaunchRequest(_request);
			ReceiveAllBalades(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// Same "changes since" pattern, for POIs.
		/// </summary>
		private void AskForUpdatePOIs()
		{
			string _request = ConstructRequest("getPoiUpdate",lastUpdateDate);
			string _resultJSON = LaunchRequest(_request);
			ReceiveUpdatePOIs(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// Same ID-list query as AskForAllPacks, for POIs.
		/// </summary>
		private void AskForAllPOIs()
		{
			string _request = ConstructRequest("getPoiUpdate", true);
			string _resultJSON = LaunchRequest(_request);
			ReceiveAllPOIs(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// The reply is a list of changed sponsor IDs. Each one then costs its own request in
		/// ReceiveUpdateSponsors.
		/// </summary>
		private void AskForUpdateSponsors()
		{
			string _request = ConstructRequest("getSponsorUpdate",lastUpdateDate);
			string _resultJSON = LaunchRequest(_request);
			ReceiveUpdateSponsors(_resultJSON);
			_resultJSON = string.Empty;
		}
		/// <summary>
		/// Same ID-list query as AskForAllPacks, for sponsors.
		/// </summary>
		private void AskForAllSponsors()
		{
			string _request = ConstructRequest("getSponsorUpdate", true);
			string _resultJSON = LaunchRequest(_request);
			ReceiveAllSponsors(_resultJSON);
			_resultJSON = string.Empty;
		}

		/// <summary>
		/// async void with a one-minute throttle per balade, measured with Environment.TickCount.
		/// The request runs on the thread pool, and the parsed average is truncated into b.note.
		/// Errors from LaunchRequest become an empty string, which leaves the note unchanged; the
		/// balade is still written back.
		/// </summary>
		public async void AskForBaladeNoteAsync(Balade b)
		{
			int tc = System.Environment.TickCount;
			// Unchecked int subtraction keeps the elapsed time correct across TickCount wrapping.
			// For example, 30 000 ms since the last call is under 60 000, so it returns.
			if (tc - b.lastNoteUpdate < 1 * 60 *1000)
			{
				return;
			}
			b.lastNoteUpdate = tc;
			string _request = ConstructRequest("getNote",b.id);
			System.Console.WriteLine("PostNoteForBaladeAsync");
			System.Console.WriteLine("Request: " + _request);
			string _result = await Task.Run(() => LaunchRequest(_request));
			System.Console.WriteLine("Result: " + _result);
			Note n = ReceiveJSONUpdate<Note>(_result);
			if (n != null)
			{
				float tempNote = -1;
				// Commas become dots and the value is parsed with the invariant culture, so "4,5"
				// gives 4.5, and the cast then stores 4. An unparsable value leaves b.note as it
				// was.
				if (float.TryParse(n.note_moy.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tempNote))
				{
					b.note = (int)tempNote;
				}
			}
			// Writes to the app database, not the update database. A failure is only logged.
			try
			{
				DatabaseManager.Instance.UpdateBaladeOnAppDatabase(b);
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}
		}
		/// <summary>
		/// POSTs a form body "id=…&amp;note=…" encoded as ISO-8859-1. The body is written
		/// synchronously before the first await; only the response wait runs on the thread pool.
		/// The reply is read and logged and has no other effect.
		/// </summary>
		public async void PostNoteForBaladeAsync(Balade b,int note)
		{
			string _request = API_SERVER_ADD + "?json=setNote";
			HttpWebRequest request =  WebRequest.Create(_request) as HttpWebRequest;
			request.Credentials = CredentialCache.DefaultCredentials;
			request.Method="POST";
			request.ContentType="application/x-www-form-urlencoded";
			string _data = "id=" + b.id + "&note=" + note;
			byte[] data = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(_data);
			try
			{
				using(System.IO.Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}

				data = null;

				System.Console.WriteLine("PostNoteForBaladeAsync");
				System.Console.WriteLine("Request: " + _request);
				System.Console.WriteLine("Post: " + _data);
				WebResponse response = await Task.Run(() => request.GetResponse());
				System.Console.WriteLine("Getting response " + response);
				Stream s = response.GetResponseStream();
				var reader = new StreamReader(s);
				string resString = reader.ReadToEnd();
				reader.Close();
				response.Close();
				System.Console.WriteLine("Getting response stream " + resString);
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}
		}


		/// <summary>
		/// POSTs a comment with author, email and content URL-encoded; ConstructRequest also adds
		/// appli_id when set. If the reply parses as a non-zero integer and the comment has a
		/// non-zero note_moy, that integer becomes comment_id and the rating is posted separately.
		/// In any other case the balade's average rating is refreshed instead.
		/// </summary>
		public async void PostCommentForBaladeAsync(Balade b, Comment c)
		{
			string _request = ConstructRequest("setComment");
			HttpWebRequest request =  WebRequest.Create(_request) as HttpWebRequest;
			request.Credentials = CredentialCache.DefaultCredentials;
			request.Method="POST";
			request.ContentType="application/x-www-form-urlencoded";
			string _data = "id=" + b.id +
				"&author=" + System.Web.HttpUtility.UrlEncode(c.author) +
					"&author_email=" + System.Web.HttpUtility.UrlEncode(c.author_email) +
					"&content=" + System.Web.HttpUtility.UrlEncode(c.content);
			byte[] data = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(_data);
			try
			{
				using(System.IO.Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}

				data = null;

				System.Console.WriteLine("PostCommentForBaladeAsync");
				System.Console.WriteLine("Request: " + _request);
				System.Console.WriteLine("Post: " + _data);
				WebResponse response = await Task.Run(() => request.GetResponse());
				System.Console.WriteLine("Getting response " + response);
				Stream s = response.GetResponseStream();
				var reader = new StreamReader(s);
				string resString = reader.ReadToEnd();
				reader.Close();
				response.Close();
				System.Console.WriteLine("Getting response stream " + resString);
				int _id;

				if (int.TryParse(resString, out _id))
				{
					if((c.note_moy != 0) && _id != 0)
					{
						c.comment_id = _id;
						// Not awaited: PostCommentNoteAsync is async void and runs on its own
						// after this call returns.
						PostCommentNoteAsync(c);	
					}else{
						AskForBaladeNoteAsync(b);
					}

				}else{
					AskForBaladeNoteAsync(b);
				}
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}

		}
		/// <summary>
		/// Like PostCommentForBaladeAsync, but it sets ContentLength, sends no default credentials,
		/// returns at once if writing the body fails, and never refreshes the POI rating when no
		/// follow-up rating is posted.
		/// </summary>
		public async void PostCommentForPOIAsync(POI p, Comment c)
		{
			string _request = ConstructRequest("setComment");

			HttpWebRequest request =  WebRequest.Create(_request) as HttpWebRequest;
			request.Method="POST";

			request.ContentType="application/x-www-form-urlencoded";
			string _data = "id=" + p.id +
				"&author=" + System.Web.HttpUtility.UrlEncode(c.author) +
					"&author_email=" + System.Web.HttpUtility.UrlEncode(c.author_email) +
					"&content=" + System.Web.HttpUtility.UrlEncode(c.content);
			System.Console.WriteLine("PostCommentForPOIAsync");
			System.Console.WriteLine("Request: " + _request);
			System.Console.WriteLine("Post: " + _data);
			System.Console.WriteLine("setCOmment : " + _data);
			byte[] data = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(_data);
			try
			{
			request.ContentLength = data.Length;
			System.IO.Stream stream = request.GetRequestStream();
			stream.Write(data, 0, data.Length);
			stream.Close();
			}
			catch(System.Exception error)
			{
				System.Console.WriteLine(error);
				return;
			}
			data = null;

			try
			{
				WebResponse response  = await Task.Run(() => request.GetResponse() as HttpWebResponse);

				System.Console.WriteLine("Getting response " + response);
				Stream s = response.GetResponseStream();
				var reader = new StreamReader(s);
				string resString = reader.ReadToEnd();
				reader.Close();
				response.Close();
				System.Console.WriteLine("Getting response stream " + resString);
				int _id;

				if (int.TryParse(resString, out _id))
				{
					if((c.note_moy != 0) && _id != 0)
					{
						c.comment_id = _id;
						PostCommentNoteAsync(c);	
					}
				}
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}

		}


		/// <summary>
		/// Requires comment_id to be set by the caller, as the comment POST methods do from the
		/// server reply. It sends that id with note_moy as the rating.
		/// </summary>
		public async void PostCommentNoteAsync(Comment c)
		{
			string _request = API_SERVER_ADD + "?json=setCommentNote";
			HttpWebRequest request =  WebRequest.Create(_request) as HttpWebRequest;
			request.Credentials = CredentialCache.DefaultCredentials;
			request.Method="POST";
			request.ContentType="application/x-www-form-urlencoded";
			string _data = "id=" + c.comment_id + "&note=" + c.note_moy;
			byte[] data = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(_data);
			try
			{
				using(System.IO.Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}

				data = null;
				System.Console.WriteLine("PostCommentNoteAsync");
				System.Console.WriteLine("Request: " + _request);
				System.Console.WriteLine("Post: " + _data);
				WebResponse response  = await Task.Run(() => request.GetResponse());
				System.Console.WriteLine("Getting response " + response);
				Stream s = response.GetResponseStream();
				var reader = new StreamReader(s);
				string resString = reader.ReadToEnd();
				reader.Close();
				response.Close();
				System.Console.WriteLine("Getting response stream " + resString);
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}
		}

		/// <summary>
		/// Synchronous version of AskForBaladeNoteAsync with a five-minute throttle. It blocks the
		/// calling thread on the request, writes through UpdateBaladeOnDatabase instead of the app
		/// database, and lets database exceptions propagate.
		/// </summary>
		public void AskForBaladeNote(Balade b)
		{
			int tc = System.Environment.TickCount;
			if (tc - b.lastNoteUpdate < 5 * 60 *1000)
			{
				return;
			}
			b.lastNoteUpdate = tc;
			string _request = ConstructRequest("getNote",b.id);
			System.Console.WriteLine("PostNoteForBaladeAsync");
			System.Console.WriteLine("Request: " + _request);
			string _result = LaunchRequest(_request);
			System.Console.WriteLine("resultJSon: " + _result);
			Note n = ReceiveJSONUpdate<Note>(_result);
			if (n != null)
			{
				float tempNote = -1;
				if (float.TryParse(n.note_moy.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tempNote))
				{
					b.note = (int)tempNote;
				}
			}

			DatabaseManager.Instance.UpdateBaladeOnDatabase(b);
		}
		/// <summary>
		/// Fetches the full balade by id with getBalade and stores it through the string overload
		/// of ReceiveUpdateBalade.
		/// </summary>
		private void SetBaladeNote(int idBalade,int note)
		{
			string _request = ConstructRequest("getBalade",idBalade);
			string _result = LaunchRequest(_request);
			ReceiveUpdateBalade(_result);
		}
		/// <summary>
		/// POI counterpart of AskForBaladeNoteAsync, with the same one-minute throttle, the same
		/// truncation of the parsed average and the same write to the app database.
		/// </summary>
		public async void AskForPOINoteAsync(POI p)
		{
			int tc = System.Environment.TickCount;
			if (tc - p.lastNoteUpdate < 1 * 60 *1000)
			{
				return;
			}
			p.lastNoteUpdate = tc;
			string _request = ConstructRequest("getNote",p.id);

			System.Console.WriteLine("AskForPOINoteAsync");
			System.Console.WriteLine("Request: " + _request);
			string _result = await Task.Run(() => LaunchRequest(_request));
			System.Console.WriteLine("resultJSon: " + _result);
			Note n = ReceiveJSONUpdate<Note>(_result);
			if (n != null)
			{
				float tempNote = -1;
				if (float.TryParse(n.note_moy.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tempNote))
				{
					p.note = (int)tempNote;
				}
			}
			try
			{
				DatabaseManager.Instance.UpdatePOIOnAppDatabase(p);
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}

		}

		/// <summary>
		/// POI counterpart of PostNoteForBaladeAsync, with the same form body "id=…&amp;note=…",
		/// encoding and logging.
		/// </summary>
		public async void PostNoteForPOIAsync(POI p,int note)
		{
			string _request = API_SERVER_ADD + "?json=setNote";
			HttpWebRequest request =  WebRequest.Create(_request) as HttpWebRequest;
			request.Credentials = CredentialCache.DefaultCredentials;
			request.Method="POST";
			request.ContentType="application/x-www-form-urlencoded";
			string _data = "id=" + p.id + "&note=" + note;
			byte[] data = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(_data);
			try
			{
				using(System.IO.Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}

				data = null;
				System.Console.WriteLine("PostNoteForPOIAsync");
				System.Console.WriteLine("Request: " + _request);
				System.Console.WriteLine("Post: " + _data);
				WebResponse response = await Task.Run(() => request.GetResponse());
				System.Console.WriteLine("Getting response " + response);
				Stream s = response.GetResponseStream();
				var reader = new StreamReader(s);
				string resString = reader.ReadToEnd();
				reader.Close();
				response.Close();
				System.Console.WriteLine("Getting response stream " + resString);
			}catch(System.Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}
		}
		/// <summary>
		/// Synchronous POI rating refresh with a five-minute throttle. It writes through
		/// UpdatePOIOnDatabase, and exceptions propagate to the caller.
		/// </summary>
		public void AskForPOINote(POI p)
		{
			int tc = System.Environment.TickCount;
			if (tc - p.lastNoteUpdate < 5 * 60 *1000)
			{
				return;
			}
			p.lastNoteUpdate = tc;
			string _request = ConstructRequest("getNote",p.id);
			System.Console.WriteLine("AskForPOINote");
			System.Console.WriteLine("Request: " + _request);
			string _result = LaunchRequest(_request);
			System.Console.WriteLine("resultJSon: " + _result);
			Note n = ReceiveJSONUpdate<Note>(_result);
			if (n != null)
			{
				float tempNote = -1;
				if (float.TryParse(n.note_moy.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tempNote))
				{
					p.note = (int)tempNote;
				}
			}

			DatabaseManager.Instance.UpdatePOIOnDatabase(p);

		}
		private void SetPOINote(int idPOI,int note)
		{
			string _request = ConstructRequest("getPoi",idPOI);
			string _result = LaunchRequest(_request);
			ReceiveUpdateBalade(_result);
		}
		/// <summary>
		/// One request per sponsor ID, called from ReceiveUpdateSponsors. An empty or failed reply
		/// makes ReceiveUpdateSponsor return without writing.
		/// </summary>
		private void AskForUpdateSponsor(int idSponsor)
		{
			string _request = ConstructRequest("getSponsor",idSponsor);
			string _resultJSON = LaunchRequest(_request);
			ReceiveUpdateSponsor(_resultJSON);

		}
		/// <summary>
		/// A null or too-short reply returns before anything is counted. Otherwise the full list
		/// size is added to nbchangesFound before any write, so items that fail later still count
		/// as changes. Each application is written in its own try, so one bad entry does not stop
		/// the rest.
		/// </summary>
		private void ReceiveUpdateApplications(string json)
		{
			System.Console.WriteLine("--------- UPDATE APPLICATIONS --------------");

			UpdateApplications archive_App = ReceiveJSONUpdate<UpdateApplications>(json);
			if (archive_App == null)
				return;

			nbchangesFound += archive_App.appli.Count;
			System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
			watch.Start();
			int i = 1;
			foreach(Application app in archive_App.appli)
			{
				try{

					UIManager.Instance.SetInfosText("Updating application progress  " + i + "/" + archive_App.appli.Count);
					ReceiveUpdateApplication(app);
				}catch(Exception e)
				{
					System.Console.WriteLine("Exception : " + e);
				}
				i++;
			}

			watch.Stop();
			System.Console.WriteLine(string.Format("Application update time elapsed = {0}", watch.Elapsed));
		}

		/// <summary>
		/// Single-application path used when an application ID is configured. Unlike
		/// ReceiveUpdateApplications, it does not add to nbchangesFound.
		/// </summary>
		private void ReceiveApplication(string json)
		{
			System.Console.WriteLine("--------- UPDATE APPLICATIONS --------------");

			Application app = ReceiveJSONUpdate<Application>(json);
			if (app == null)
			{
				System.Console.WriteLine("--------- APPLICATIONS = NULL --------------");
				return;
			}
			System.Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(app));
			System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
			watch.Start();

			try{
				UIManager.Instance.SetInfosText("Updating applicatio progress  ");
				ReceiveUpdateApplication(app);
			}catch(Exception e)
			{
				System.Console.WriteLine("Exception : " + e);
			}

			watch.Stop();
			System.Console.WriteLine(string.Format("Application update time elapsed = {0}", watch.Elapsed));
		}

	
		/// <summary>
		/// Writes the application row, then replaces its three link sets: packs,
		/// packs_ailleursenfrance and sponsors. Each Espace_Sponsor entry is also written on its
		/// own. A null packs, packs_ailleursenfrance or sponsors list throws at its foreach, which
		/// the callers catch and log.
		/// </summary>
		private void ReceiveUpdateApplication(Application app)
		{
			System.Console.WriteLine("--------- Update Appllications --------------");

			DatabaseManager.Instance.UpdateApplicationOnDatabase(app);
			List<Application_has_Pack> _apphasPack = new List<Application_has_Pack>();
			foreach(int _idpack in app.packs)
			{
				_apphasPack.Add(new Application_has_Pack(app,_idpack));
			}
			DatabaseManager.Instance.UpdateApplicationHasPack(app, _apphasPack);
			
			List<Application_has_OtherPack> _apphasOtherPacks = new List<Application_has_OtherPack>();
			foreach(int _idOtherpack in app.packs_ailleursenfrance)
			{
				_apphasOtherPacks.Add(new Application_has_OtherPack(app,_idOtherpack));
			}
			DatabaseManager.Instance.UpdateApplicationHasOtherPack(app, _apphasOtherPacks);

			List<Sponsor_has_Application> _sponsorHasApplication = new List<Sponsor_has_Application>();
			foreach(Espace_Sponsor _espaceSponsor in app.sponsors)
			{
				_sponsorHasApplication.Add(new Sponsor_has_Application(app,_espaceSponsor.sponsor));
				DatabaseManager.Instance.UpdateEspaceSponsorOnDatabase(_espaceSponsor);
			}
			DatabaseManager.Instance.UpdateApplicationHasSponsorOnDatabase(app,_sponsorHasApplication);
		}

		/// <summary>
		/// Running total of items received and rows deleted in the update pass. A value above 0
		/// triggers the date file write and Main.EndOfUpdate in StartUpdates.
		/// </summary>
		int nbchangesFound=0;
		/// <summary>
		/// Set by LaunchRequest on any failed request and cleared at the start of StartUpdates.
		/// </summary>
		bool requestFailed = false;
		/// <summary>
		/// Deserializes SimplePack entries and copies five fields into full Pack objects before
		/// writing. A reply with a null packs list throws at the foreach; StartUpdates catches it.
		/// </summary>
		private void ReceiveUpdatePacks(string json)
		{
			System.Console.WriteLine("--------- UPDATE PACKS --------------");
			UpdateSimplePacks archive_pack = ReceiveJSONUpdate<UpdateSimplePacks>(json);
			if (archive_pack == null)
				return;
			
			UpdatePacks newPack = new UpdatePacks();
			foreach(SimplePack p in archive_pack.packs)
			{
				newPack.packs.Add(new Pack(){
					id = p.id,
					title = p.title,
					sponsor_id = p.sponsor_id,
					balades =  p.balades,
					poi = p.poi
				});
			}

			nbchangesFound += newPack.packs.Count;
			System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
			watch.Start();
			int i = 1;
			foreach(Pack p in newPack.packs)
			{
				try{
					UIManager.Instance.SetInfosText("Updating pack progress  " + i + "/" + newPack.packs.Count);
					ReceiveUpdatePack(p);
				}catch(Exception e)
				{
					System.Console.WriteLine("Exception : " + e);
				}
				i++;
			}
			watch.Stop();
			System.Console.WriteLine(string.Format("Pack update time elapsed = {0}", watch.Elapsed));
		}
		/// <summary>
		/// Writes the pack row, then replaces its balade and POI link sets from the pack's own
		/// lists.
		/// </summary>
		private void ReceiveUpdatePack(Pack p)
		{
			DatabaseManager.Instance.UpdatePackOnDatabase(p);


				DatabaseManager.Instance.UpdatePackHasBalade(p,p.balades);
				DatabaseManager.Instance.UpdatePackHasPOI(p,p.poi);
		}




		/// <summary>
		/// Cleans the raw text before parsing: each empty-key empty-array member is removed, and a
		/// null note_moy becomes the string "0.0", so the later (int)b.note_moy cast in
		/// ReceiveUpdateBalade has a value. Then each SimpleBalade is copied into a Balade and
		/// written in its own try.
		/// </summary>
		private void ReceiveUpdateBalades(string json)
		{
			System.Console.WriteLine("--------- UPDATE BALADES --------------");

			// Literal text replacement: it matches only the exact sequence "":[], with no spaces
			// between the tokens.
			string temp = json.Replace("\"\":[]," , string.Empty);
			temp = temp.Replace("\"note_moy\":null","\"note_moy\":\"0.0\"");

			UpdateSimpleBalades archive_balades = null;
			try
			{
				archive_balades = ReceiveJSONUpdate<UpdateSimpleBalades>(temp);
			}catch(Exception e)
			{
				System.Console.WriteLine("Exception UpdateBalades : " +e);
			}
			if (archive_balades == null)
				return;

			UpdateBalades newBalades = new UpdateBalades();
			foreach(SimpleBalade b in archive_balades.balades)
			{
				newBalades.balades.Add(new Balade()
				{ 
					id = b.id,
					title = b.title,
					secondTitle = b.secondTitle,
					shortTitle = b.shortTitle,
					resume = b.resume,
					content = b.content,
					editeur = b.editeur,
					auteur = b.auteur,
					note = b.note,
					activities = b.activities,
					status = b.status,

					informations_pratiques_internet = b.informations_pratiques_internet,

					illustrations = b.illustrations,
					illustration_avant_achat_url = b.illustration_avant_achat_url,
					illustration_image_principale_url = b.illustration_image_principale_url,
					illustration_image_miniature_url = b.illustration_image_miniature_url,
					illustration_carrousel_url = b.illustration_carrousel_url,

					georeferencement_sy_rendre = b.georeferencement_sy_rendre,
					georeferencement_code_postal = b.georeferencement_code_postal,
					georeferencement_pays = b.georeferencement_pays,
					georeferencement_commune = b.georeferencement_commune,
					georeferencement_departement2 = b.georeferencement_departement2,
					georeferencement_nom_du_fichier_gpx = b.georeferencement_nom_du_fichier_gpx,

					caracteristiques_parcours_distance = b.caracteristiques_parcours_distance,
					caracteristiques_parcours_enfants = b.caracteristiques_parcours_enfants,
					caracteristiques_parcours_duree = b.caracteristiques_parcours_duree,
					caracteristiques_parcours_dureemax = b.caracteristiques_parcours_dureemax,
					caracteristiques_parcours_denivelle = b.caracteristiques_parcours_denivelle,
					caracteristiques_parcours_niveau = b.caracteristiques_parcours_niveau,
					caracteristiques_parcours_niveau_unique = b.caracteristiques_parcours_niveau_unique,

					lieudepart = b.lieudepart,
					balisage = b.balisage,
					environnements = b.environnements,
					pois = b.pois,

					note_moy = b.note_moy
				});
			}
			if (newBalades == null)
				return;
			
			// Counted before writing, as in the other update passes.
			nbchangesFound += newBalades.balades.Count;
			System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
			watch.Start();
			int i = 1;
			foreach(Balade b in newBalades.balades)
			{
				try{
					UIManager.Instance.SetInfosText("Updating balade progress  " + i + "/" + newBalades.balades.Count);
					ReceiveUpdateBalade(b);
				}catch(Exception e)
				{
					System.Console.WriteLine("Error in update balade with id = " + b.id + string.Empty);
					System.Console.WriteLine("Exception " + e + string.Empty);
				}
				i++;
			}
			watch.Stop();
			System.Console.WriteLine(string.Format("Balade update time elapsed = {0}", watch.Elapsed));
		}
		/// <summary>
		/// Parses one balade and writes it through the object overload. The null check happens only
		/// after deserialization.
		/// </summary>
		private void ReceiveUpdateBalade(string json)
		{
			Balade b = ReceiveJSONUpdate<Balade>(json);
			ReceiveUpdateBalade(b);

		}
		/// <summary>
		/// The rating is truncated from note_moy, e.g. 3.9 becomes 3. The balade row is written,
		/// then its illustration, POI and activity link sets are replaced. illustrations and pois
		/// must be non-null or the foreach throws. A null activities list sends an empty list.
		/// </summary>
		private void ReceiveUpdateBalade(Balade b)
		{
			b.note = (int)b.note_moy;
				DatabaseManager.Instance.UpdateBaladeOnDatabase(b);

			List<Balade_has_Illustration> _baladeHasIllustration = new List<Balade_has_Illustration>();

			foreach(string _balade_Media in b.illustrations)
			{
				_baladeHasIllustration.Add(new Balade_has_Illustration(b, _balade_Media));
			}
			DatabaseManager.Instance.UpdateBaladeHasIllustrationOnDatabase(b, _baladeHasIllustration);


			List<Balade_Has_POI> _baladeHasPOI = new List<Balade_Has_POI>();

			foreach(int _id in b.pois)
			{
				_baladeHasPOI.Add(new Balade_Has_POI(b, _id));
			}

			DatabaseManager.Instance.UpdateBaladeHasPOIOnDatabase(b, _baladeHasPOI);


			List<Balade_has_Activite> _baladeHasActivite = new List<Balade_has_Activite>();
			if (b.activities != null)
			{
				foreach(string _balade_Activite in b.activities)
				{
					_baladeHasActivite.Add(new Balade_has_Activite(b, _balade_Activite));
				}
			}
			DatabaseManager.Instance.UpdateBaladeHasActiviteOnDatabase(b, _baladeHasActivite);
		}



		/// <summary>
		/// Same flow as ReceiveUpdateBalades, except that the reply only has the empty-key members
		/// removed; null note_moy is not rewritten.
		/// </summary>
		private void ReceiveUpdatePOIs(string json)
		{
			System.Console.WriteLine("--------- UPDATE POIS --------------");

			string temp = json.Replace("\"\":[]," , string.Empty);
			UpdateSimplePOIs archive_pois = null;
			try{
				archive_pois = ReceiveJSONUpdate<UpdateSimplePOIs>(temp);
			}catch(Exception e)
			{
				System.Console.WriteLine("Exception UpdatePOIs : " +e);
			}
			if (archive_pois == null)
				return;


			UpdatePOIs newPOIs = new UpdatePOIs();
			foreach(SimplePoi p in archive_pois.pois)
			{
				newPOIs.pois.Add(new POI()
				{ 
					id = p.id,
					title = p.title,
					secondTitle = p.secondTitle,
					shortTitle = p.shortTitle,
					content = p.content,
					famille_ico = p.famille_ico,
					nom_ico = p.nom_ico,
					note = p.note,
					intro = p.intro,
					date = p.date,
					audio = p.audio,
					duree_audio = p.duree_audio,
					video = p.video,
					balades = p.balades,

					georeferencement_numero = p.georeferencement_numero,
					georeferencement_rue = p.georeferencement_rue,
					georeferencement_cp = p.georeferencement_cp,
					georeferencement_ville = p.georeferencement_ville,
					georeferencement_departement2 = p.georeferencement_departement2,
					georeferencement_sy_rendre = p.georeferencement_sy_rendre,


					illustration_avant_achat_url = p.illustration_avant_achat_url,
					illustration_image_principale_url = p.illustration_image_principale_url,
					illustration_image_miniature_url = p.illustration_image_miniature_url,
					illustration_image_carrousel_url = p.illustration_image_carrousel_url,
					illustrations = p.illustrations,

					diffusion_classification_Id = p.diffusion_classification_Id,

					informations_pratiques_internet = p.informations_pratiques_internet,
					informations_pratiques_telephone = p.informations_pratiques_telephone,
					informations_pratiques_email = p.informations_pratiques_email,
					informations_pratiques_horaires = p.informations_pratiques_horaires,
					informations_pratiques_tarif = p.informations_pratiques_tarif,
					informations_pratiques_lien_application = p.informations_pratiques_lien_application,

					note_moy = p.note_moy
				});
			}
			if (newPOIs == null)
			{
				System.Console.WriteLine(" pois = null");
				return;
			}

			if (newPOIs?.pois != null)
			{
				nbchangesFound += newPOIs.pois.Count;
			}

			System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
			watch.Start();
			int i = 1;
			foreach(POI p in newPOIs.pois)
			{
				try{
					UIManager.Instance.SetInfosText("Updating Poi progress  " + i + "/" + newPOIs.pois.Count);
					ReceiveUpdatePOI(p);
				}catch(Exception e)
				{
					System.Console.WriteLine("Error in update POI with id = " + p.id + string.Empty);
					System.Console.WriteLine(string.Empty + e);
				}
				i++;
			}
			watch.Stop();
			System.Console.WriteLine(string.Format("Poi update time elapsed = {0}", watch.Elapsed));
		}

		/// <summary>
		/// Same pattern as the balade write: the rating is truncated from note_moy, the row is
		/// written, then illustration and balade links are replaced. Balade IDs arrive as strings.
		/// "12" links balade 12, while "abc" or "0" are skipped by the nested ifs below.
		/// </summary>
		private void ReceiveUpdatePOI(POI p)
		{
			p.note = (int)p.note_moy;
			DatabaseManager.Instance.UpdatePOIOnDatabase(p);

			List<POI_has_Illustration> _POIHasIllustration = new List<POI_has_Illustration>();

			foreach(string _POI_Illustration in p.illustrations)
			{
				_POIHasIllustration.Add(new POI_has_Illustration(p,_POI_Illustration));
			}

			DatabaseManager.Instance.UpdatePOIHasIllustrationOnDatabase(p, _POIHasIllustration);

			List<Balade_Has_POI> _baladeHasPOI = new List<Balade_Has_POI>();

			foreach(string _id in p.balades)
			{
				int result =0;
				if(int.TryParse(_id, out result))
				if (result != 0)

				_baladeHasPOI.Add(new Balade_Has_POI(p, result));
			}

			DatabaseManager.Instance.UpdateBaladeHasPOIOnDatabase(p, _baladeHasPOI);
		}

		/// <summary>
		/// The reply is a bare JSON array of IDs. Its count is added before the per-sponsor
		/// requests, which then run one by one on this thread.
		/// </summary>
		private void ReceiveUpdateSponsors(string json)
		{
			System.Console.WriteLine("--------- UPDATE SPONSORS --------------");

			List<int> archive_sponsor = ReceiveJSONUpdate<List<int>>(json);
			if (archive_sponsor != null)
			{
				nbchangesFound += archive_sponsor.Count;
				foreach(int id in archive_sponsor)
				{
					AskForUpdateSponsor(id);
				}
			}

		}
		/// <summary>
		/// Sponsor.id is nullable. A missing reply or a sponsor without an id is skipped without
		/// touching the database.
		/// </summary>
		private void ReceiveUpdateSponsor(string json)
		{
			Sponsor s = ReceiveJSONUpdate<Sponsor>(json);
			if (s == null || s.id == null)
				return;

			DatabaseManager.Instance.UpdateSponsorOnDatabase(s);
		}
		/// <summary>
		/// Any text shorter than three characters returns default(T). That covers the empty string
		/// LaunchRequest returns on failure, and also "[]", so an empty array comes back as null
		/// rather than an empty list. A null json throws inside the try and also yields default.
		/// Parse errors are logged and swallowed.
		/// </summary>
		public virtual T ReceiveJSONUpdate<T>(string json)
		{
			T obj = default(T);

			try
			{
				if (json.Length < 3)
				{
					return default (T);
				}
				obj = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);

			}catch(System.Exception e)
			{
				System.Console.WriteLine("ReceiveJSONUpdate :" + e);
			}
			return obj;
		}
		/// <summary>
		/// Virtual entry point; the work is done in ExportJsonOfObject, which goes through an XML
		/// file on disk.
		/// </summary>
		protected virtual string SerializeObjToJSon<T>(T obj)
		{
			return ExportJsonOfObject<T>(obj);
		}

		/// <summary>
		/// Returns only whole chunks: length / chunkSize pieces. For a 10-character string and size
		/// 4, that is characters 0–3 and 4–7; the last two are dropped. A chunkSize of 0 throws
		/// DivideByZeroException.
		/// </summary>
		static IEnumerable<string> Split(string str, int chunkSize)
		{
			if (str.Length < chunkSize)
			{
				List<string> c = new List<string>();
				c.Add(str);
			}
			return Enumerable.Range(0, str.Length / chunkSize)
				.Select(i => str.Substring(i *chunkSize, chunkSize));
		}
		/// <summary>
		/// Prints the whole chunks from Split, then the leftover tail. For 10 characters at width
		/// 4, that is two lines of 4, one line of 2, and a blank line.
		/// </summary>
		static void Writelines(string str,int lineCharLength)
		{
			List<string> lines = Split(str,lineCharLength).ToList();
			foreach(string line in lines)
			{
				System.Console.WriteLine(line);
			}
			System.Console.WriteLine(str.Substring((lines.Count * lineCharLength),(str.Length - (lines.Count * lineCharLength))));
			System.Console.WriteLine();
		}
		/// <summary>
		/// Serializes obj to XML in a fixed file, $temp.xml, under the root path, reloads it as an
		/// XmlDocument and converts that with XmlToJSon. The writer must be closed before the
		/// reader opens, or the file would not be complete. Each call overwrites the same file, so
		/// simultaneous calls share it.
		/// </summary>
		private string ExportJsonOfObject<T>(T obj) {
			System.Console.WriteLine("##################################### " + typeof(T).Name + " ################################################");
			XmlRootAttribute xRoot = new XmlRootAttribute();

			XmlSerializer serializer = new XmlSerializer(typeof(T),xRoot);
			var settings = new XmlWriterSettings();
			var xmlWriter = XmlWriter.Create(ResourceManager.GetRootPath() + "/$temp.xml", settings);
			serializer.Serialize(xmlWriter, obj);
			xmlWriter.Close();

			var readerSettings = new XmlReaderSettings { IgnoreComments = true };
			var xmlReader = XmlReader.Create(ResourceManager.GetRootPath() + "/$temp.xml", readerSettings);

			var xml = new XmlDocument();
			xml.Load(xmlReader);
			string json = XmlToJSon.XmlToJSON(xml);
			xmlReader.Close();
			return json;
		}

		/// <summary>
		/// Reconciliation pass: each local application in the update database whose id is not in
		/// the server list is deleted. A failed or too-short reply leaves allApplicationsIds null,
		/// so nothing is deleted; an empty server list therefore never wipes the table.
		/// </summary>
		private void ReceiveAllApplications(string json)
		{
			System.Console.WriteLine("--------- RECEIVE ALL APPLICATIONS --------------");

			UpdateApplicationsIds allApplicationsIds = ReceiveJSONUpdate<UpdateApplicationsIds>(json);
			if (allApplicationsIds != null && allApplicationsIds.appli != null)
			{
				// ToList takes a copy, so deleting rows while looping does not disturb the
				// iteration.
				List<Application> _apps = DatabaseManager.Instance.dbUpdate.Table<Application>().ToList();

				for (int i = _apps.Count -1 ; i >= 0 ; i--)
				{
					LookIfMustRemoveApplication(_apps[i], allApplicationsIds.appli);
				}
			}

		}
		/// <summary>
		/// Each deletion counts as a change, so removals alone can make StartUpdates write the date
		/// file.
		/// </summary>
		private void LookIfMustRemoveApplication(Application app, List<int> allApplicationsIds)
		{
			if (!allApplicationsIds.Contains(app.id))
			{
				nbchangesFound++;
				DatabaseManager.Instance.dbUpdate.Delete<Application>(app.id);
			}

		}
		/// <summary>
		/// Same reconciliation as applications, against pack IDs.
		/// </summary>
		private void ReceiveAllPacks(string json)
		{
			System.Console.WriteLine("--------- RECEIVE ALL PACKS --------------");

			UpdatePacksIds allPacksIds = ReceiveJSONUpdate<UpdatePacksIds>(json);
			if (allPacksIds != null && allPacksIds.packs != null)
			{
				List<Pack> _packs = DatabaseManager.Instance.dbUpdate.Table<Pack>().ToList();

				for (int i = _packs.Count -1 ; i >= 0 ; i--)
				{
					LookIfMustRemovePack(_packs[i], allPacksIds.packs);
				}
			}
		}
		private void LookIfMustRemovePack(Pack pack, List<int> allPacksIds)
		{
			if (!allPacksIds.Contains(pack.id))
			{
				nbchangesFound++;
				DatabaseManager.Instance.dbUpdate.Delete<Pack>(pack.id);
			}

		}
		/// <summary>
		/// Same reconciliation, against balade IDs.
		/// </summary>
		private void ReceiveAllBalades(string json)
		{
			System.Console.WriteLine("--------- RECEIVE ALL BALADES --------------");

			UpdateBaladesIds allBaladesIds = ReceiveJSONUpdate<UpdateBaladesIds>(json);
			if (allBaladesIds != null && allBaladesIds.balades != null)
			{
				List<Balade> _balades = DatabaseManager.Instance.dbUpdate.Table<Balade>().ToList();

				for (int i = _balades.Count -1 ; i >= 0 ; i--)
				{
					LookIfMustRemoveBalade(_balades[i], allBaladesIds.balades);
				}
			}
		}
		private void LookIfMustRemoveBalade(Balade b, List<int> allBaladeIds)
		{
			if (!allBaladeIds.Contains(b.id))
			{
				nbchangesFound++;
				DatabaseManager.Instance.dbUpdate.Delete<Balade>(b.id);
			}

		}
		/// <summary>
		/// Same reconciliation, against POI IDs.
		/// </summary>
		private void ReceiveAllPOIs(string json)
		{
			System.Console.WriteLine("--------- RECEIVE ALL POIS --------------");

			UpdatePOIsIds allPOIsIds = ReceiveJSONUpdate<UpdatePOIsIds>(json);
			if (allPOIsIds != null && allPOIsIds.pois != null)
			{
				List<POI> _pois = DatabaseManager.Instance.dbUpdate.Table<POI>().ToList();

				for (int i = _pois.Count -1 ; i >= 0 ; i--)
				{
					LookIfMustRemovePOI(_pois[i], allPOIsIds.pois);
				}
			}
		}
		private void LookIfMustRemovePOI(POI p, List<int> allPOIsIds)
		{
			if (!allPOIsIds.Contains(p.id))
			{
				nbchangesFound++;
				DatabaseManager.Instance.dbUpdate.Delete<POI>(p.id);
			}

		}
		/// <summary>
		/// The server list here is a bare JSON array of ints, as in ReceiveUpdateSponsors. Local
		/// sponsor rows missing from it are deleted.
		/// </summary>
		private void ReceiveAllSponsors(string json)
		{
			System.Console.WriteLine("--------- RECEIVE ALL SPONSORS --------------");

			List<int> allSponsors = ReceiveJSONUpdate<List<int>>(json);
			if (allSponsors != null)
			{
				List<Sponsor> _sponsors = DatabaseManager.Instance.dbUpdate.Table<Sponsor>().ToList();

				for (int i = _sponsors.Count -1 ; i >= 0 ; i--)
				{
					LookIfMustRemoveSponsor(_sponsors[i], allSponsors);
				}
			}
		}
		private void LookIfMustRemoveSponsor(Sponsor s, List<int> allSponsors)
		{
			// id.Value requires the sponsor id to be set. A row with a null id throws
			// InvalidOperationException, ending this pass; StartUpdates catches it.
			if (!allSponsors.Contains(s.id.Value))
			{
				nbchangesFound++;
				DatabaseManager.Instance.dbUpdate.Delete<Sponsor>(s.id);
			}

		}
		/// <summary>
		/// Compares the version in Main.Config with the one in Main.OldConfig. When the configured
		/// version is higher, e.g. 1.10 against 1.9, it records the new version in the version
		/// file, which also refreshes _currentVersion. An unparsable string counts as 0.0 or as its
		/// parsed part.
		/// </summary>
		public bool IsVersionOutOfDate()
		{
			Version _lastInstalledVersion = new Version(Main.OldConfig("version"));
			Version _bundledVersion = new Version(Main.Config("version"));

			bool _newVersionFound = _bundledVersion.CompareTo(_lastInstalledVersion) > 0;
			if (_newVersionFound)
			{
				UpdateVersionConfigFile(_bundledVersion.ToString());
			}

			return _newVersionFound;
		}
		/// <summary>
		/// With no version file, it takes the configured version and writes it, which calls back
		/// into this method through _instance; that second call finds the file. With a file, it
		/// expects exactly "lastInstalledVersion=&lt;v&gt;". Any other shape, such as no '=', a
		/// second '=', or another key, falls back to the configured version.
		/// </summary>
		private Version GetLocalVersion()
		{
			string _currentVersionString = string.Empty;
			if (!File.Exists(_lastVersionConfigFileName))
			{
				_currentVersionString = Main.Config("version");
				UpdateVersionConfigFile(_currentVersionString);
			}
			else
			{
				using (StreamReader sr = new StreamReader(_lastVersionConfigFileName))
				{
					string readcontent = sr.ReadToEnd();
					string[] keyAndValue = readcontent.Split('=');
					// Exactly two parts are required, so a value containing '=' is rejected rather
					// than cut short.
					if (keyAndValue.Length > 2 || keyAndValue.Length < 2)
					{
						_currentVersionString = Main.Config("version");
					}
					else if (keyAndValue[0]!="lastInstalledVersion")
					{
						_currentVersionString = Main.Config("version");
					}
					else
					{
						_currentVersionString = keyAndValue[1];
					}
					sr.Close();
				}
			}
			_currentVersion = new Version(_currentVersionString);	
			return _currentVersion;
		}

		/// <summary>
		/// Path of the last-update-date file in the ROOT resource folder. The name depends on the
		/// package and locale rule above.
		/// </summary>
		string _lastUpdateConfigFileName
		{
			get{

				return System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ROOT),LASTDATE_UPDATE_FILE_NAME);
			}
		}
		/// <summary>
		/// Path of the installed-version file in the same ROOT folder.
		/// </summary>
		string _lastVersionConfigFileName
		{
			get{

				return System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ROOT),LAST_INSTALLED_VERSION_FILE_NAME);
			}
		}
		/// <summary>
		/// Same file format and fallback rules as GetLocalVersion, with key "lastUpdateDate" and
		/// config key "updateDate". The value comes back as stored, and AskForUpdates compares it
		/// with today's yyyyMMdd.
		/// </summary>
		private string GetlastUpdateDate()
		{
			string _lastUpdateDate = string.Empty;
			if (!File.Exists(_lastUpdateConfigFileName))
			{
				_lastUpdateDate = Main.Config("updateDate");
			}
			else
			{
				using (StreamReader sr = new StreamReader(_lastUpdateConfigFileName))
				{
					string readcontent = sr.ReadToEnd();
					string[] keyAndValue = readcontent.Split('=');
					if (keyAndValue.Length > 2 || keyAndValue.Length < 2)
					{
						_lastUpdateDate = Main.Config("updateDate");
					}
					else if (keyAndValue[0]!="lastUpdateDate")
					{
						_lastUpdateDate = Main.Config("updateDate");
					}
					else
					{
						_lastUpdateDate = keyAndValue[1];
					}
					sr.Close();
				}
			}
			System.Console.WriteLine("date = " + _lastUpdateDate);
			return _lastUpdateDate;
		}
		/// <summary>
		/// Overwrites the file with today's date as yyyyMMdd. Called only after a run that found
		/// changes and had no errors.
		/// </summary>
		private void UpdateDateConfigFile()
		{
			using (StreamWriter sw = new StreamWriter(_lastUpdateConfigFileName))
			{
				sw.Write("lastUpdateDate=" + System.DateTime.Now.ToString("yyyyMMdd"));
				sw.Close();
			}
		}
		/// <summary>
		/// Overwrites the version file, then reloads _currentVersion from it through the shared
		/// instance. The reload parses the file just written.
		/// </summary>
		private void UpdateVersionConfigFile(string v)
		{
			using (StreamWriter sw = new StreamWriter(_lastVersionConfigFileName))
			{
				sw.Write("lastInstalledVersion=" + v);
				sw.Close();
			}
			_instance._currentVersion = _instance.GetLocalVersion();
		}

		/// <summary>
		/// Every overload starts from the base address plus "?json=name" and appends appli_id when
		/// Main.ApplicationID is non-zero and no_appid is false. Overload choice matters: ("x",
		/// true) lands here with no_appid set, while ("x", someDate) picks the date overload.
		/// </summary>
		public string ConstructRequest(string apiFunctionName, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName;
			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// Adds the status text from Main.getObjectStatusString before the optional appli_id.
		/// </summary>
		public string ConstructRequest(string apiFunctionName,Main.ObjectStatus objectStatus, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName + "&status=" + Main.getObjectStatusString(objectStatus);

			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// For getNote-style calls see the int overload. This one adds "&amp;date=" plus MODE. With
		/// a date d and application 3, the tail is
		/// "?json=name&amp;date=d&amp;mode=1&amp;appli_id=3".
		/// </summary>
		public string ConstructRequest(string apiFunctionName, string date, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName +"&date=" + date + MODE;
			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// Date and status variant; unlike the plain date overload, it does not append MODE.
		/// </summary>
		public string ConstructRequest(string apiFunctionName, string date, Main.ObjectStatus objectStatus, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName +"&date=" + date + "&status=" + Main.getObjectStatusString(objectStatus);
			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// With id 7 and application 3, the tail is "?json=getNote&amp;id=7&amp;appli_id=3". With
		/// application 0, the appli_id part is left out.
		/// </summary>
		public string ConstructRequest(string apiFunctionName, int idObject, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName + "&id=" + idObject;
			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// id plus status text from Main.ObjectStatus, then the optional appli_id.
		/// </summary>
		public string ConstructRequest(string apiFunctionName, int idObject, Main.ObjectStatus objectStatus, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName + "&id=" + idObject + "&status=" + Main.getObjectStatusString(objectStatus);
			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// Always uses the given id as appli_id and ignores Main.ApplicationID.
		/// </summary>
		public string ConstructRequestAppli(string apiFunctionName, int idObject)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName + "&appli_id=" + idObject;
			return queryString;
		}
		/// <summary>
		/// Same as the ObjectStatus overload, but takes the status text directly.
		/// </summary>
		public string ConstructRequest(string apiFunctionName, int idObject,string status, bool no_appid =false)
		{
			string queryString = @API_SERVER_ADD + "?json=" + apiFunctionName + "&id=" + idObject + "&status=" + status;
			int _id = Main.ApplicationID;
			if (_id != 0 && !no_appid)
			{
				queryString += "&appli_id=" + _id;
			}
			return queryString;
		}
		/// <summary>
		/// Appends the language parameter and performs a synchronous GET on the calling thread. Any
		/// exception during the response, including HTTP error statuses that WebRequest raises as
		/// exceptions, sets requestFailed and returns an empty string. ReceiveJSONUpdate then turns
		/// that into a null result.
		/// </summary>
		public string LaunchRequest(string _request)
		{
			string requestString = _request + GetLanguageId();
			System.Console.WriteLine("Request : " + requestString);

			WebRequest request = WebRequest.Create(requestString);
			request.Credentials = CredentialCache.DefaultCredentials;

			try{
				HttpWebResponse response = (HttpWebResponse)request.GetResponse ();
				Stream dataStream = response.GetResponseStream ();
				StreamReader reader = new StreamReader (dataStream);
				string result = reader.ReadToEnd ();
				reader.Close ();
				response.Close ();

				return result;
			}catch{
				requestFailed = true;
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns "&amp;langue_id=2" only for the one package and non-French locale case used by
		/// the file names, and an empty string otherwise. It is appended to every GET built here.
		/// </summary>
		string GetLanguageId()
		{
			string languageId = string.Empty;
			string _packageName = Main.mainActivity.PackageName;
			if (Java.Util.Locale.Default.DisplayLanguage != "français" && _packageName == "dalmetro.sebalader")
			{ // do not use resource.getconfiguration.language
				languageId = "&langue_id=2";
			}
			return languageId;
		}
	}
}
