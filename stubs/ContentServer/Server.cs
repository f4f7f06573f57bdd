// Stands in for the content web service that the app calls at http://content.example/try/api
// (the JSON requests that VersionManager sends) and for the files its data names: images and GPX tracks under
// http://content.example/try/files/..., offline tile archives at http://maptiles.example/try/ztiles/<walk id>.zip.
// The app reaches it through its HTTP proxy (http_proxy=http://127.0.0.1:PORT): requests arrive with full
// URLs and are dispatched on path and query, whatever the host. Only loopback clients are answered.
// Every answer is computed from the JSON files of the data folder (applications, packs, walks, pois,
// sponsors, comments, notes, chronos), read at each request; setNote, setComment, setCommentNote and
// setChrono (a walk's time posted by the walk timer: its id, login and seconds; no password is kept) write back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ContentServer
{
	/// <summary>
	/// Answers the app's requests on a local HttpListener. Accept hands each request to Handle on a
	/// pool thread; Handle turns away clients that are not loopback, sends /try/api to Api and
	/// sends the file paths to ReadFile. Api runs under one lock, so each read-modify-write of the
	/// JSON data files runs alone, while file downloads take no lock. Each list request goes
	/// through List, which filters by the date parameter and shapes each item, and GetScope narrows
	/// the list to one application's packs, walks, POIs and sponsors. A thrown Failure becomes its
	/// status code and message, and any other exception gives 500.
	/// </summary>
	public sealed class Server : IDisposable
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>The sample data folder beside this source file (stubs/ContentServer/data).</summary>
		public static string SampleDataDir { get { return Path.Combine(SourceDir(), "data"); } }
		static string SourceDir([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

		/// <summary>Copies the sample data folder to dir (a new temporary folder when null); returns that folder.</summary>
		public static string CopySample(string dir = null)
		{
			dir = dir ?? Path.Combine(Path.GetTempPath(), "contentserver-" + Guid.NewGuid().ToString("N"));
			foreach (string f in Directory.GetFiles(SampleDataDir, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(dir, Path.GetRelativePath(SampleDataDir, f));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(f, target, true);
			}
			return dir;
		}

		public string DataDir { get; private set; }
		public int Port { get; private set; }
		/// <summary>The value for http_proxy.</summary>
		public string ProxyUrl { get { return "http://127.0.0.1:" + Port; } }
		public TextWriter Log { get; set; }

		HttpListener listener;
		readonly object gate = new object();

		public Server(string dataDir = null)
		{
			DataDir = Path.GetFullPath(dataDir ?? SampleDataDir);
		}

		public static Server StartNew(string dataDir = null, int port = 0)
		{
			var s = new Server(dataDir);
			s.Start(port);
			return s;
		}

		/// <summary>Listens on http://*:port/ (a free port when 0; see Port).</summary>
		public void Start(int port = 0)
		{
			// A port of 0 is resolved by binding a loopback socket to port 0 and releasing it, so
			// that Port holds the real number that ProxyUrl reports.
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			var l = new HttpListener();
			l.Prefixes.Add("http://*:" + port + "/");
			l.Start();
			listener = l;
			Port = port;
			Task.Run(() => Accept(l));
		}

		public void Stop()
		{
			var l = listener;
			listener = null;
			if (l != null)
				l.Close();
		}

		public void Dispose() { Stop(); }

		async Task Accept(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await l.GetContextAsync(); }
				catch { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		sealed class Failure : Exception
		{
			public readonly int Status;
			public Failure(int status, string message) : base(message) { Status = status; }
		}

		void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			int status = 200;
			string type = "application/json; charset=utf-8";
			byte[] body;
			try
			{
				IPAddress from = req.RemoteEndPoint.Address;
				if (!IPAddress.IsLoopback(from.IsIPv4MappedToIPv6 ? from.MapToIPv4() : from))
					throw new Failure(403, "loopback clients only");
				string path = req.Url.AbsolutePath.TrimEnd('/');
				if (path == "/try/api")
				{
					NameValueCollection q = Params(req);
					string text;
					lock (gate)
						text = Api(req.HttpMethod, q, ref type);
					body = Encoding.UTF8.GetBytes(text);
				}
				else if (path.StartsWith("/try/ztiles/", StringComparison.Ordinal))
					body = ReadFile("ztiles/" + path.Substring("/try/ztiles/".Length), out type);
				else if (path.StartsWith("/try/files/", StringComparison.Ordinal))
					body = ReadFile(path.Substring("/try/files/".Length), out type);
				else
					throw new Failure(404, "unknown path " + path);
			}
			catch (Exception e)
			{
				status = e is Failure ? ((Failure)e).Status : 500;
				type = "text/plain; charset=utf-8";
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
			var log = Log;
			if (log != null)
				lock (log) log.WriteLine(req.HttpMethod + " " + req.Url + " -> " + status);
		}

		/// <summary>Query parameters, then those of a form body (ISO-8859-1, values URL-encoded as UTF-8).</summary>
		static NameValueCollection Params(HttpListenerRequest req)
		{
			NameValueCollection q = HttpUtility.ParseQueryString(req.Url.Query);
			if (req.HasEntityBody)
			{
				string form;
				using (var r = new StreamReader(req.InputStream, Encoding.Latin1))
					form = r.ReadToEnd();
				NameValueCollection f = HttpUtility.ParseQueryString(form);
				foreach (string key in f.AllKeys)
					if (key != null)
						q[key] = f[key];
			}
			return q;
		}

		string Api(string method, NameValueCollection q, ref string type)
		{
			string action = q["json"];
			switch (action)
			{
				case "getAppli":
					return Clean(Find("applications", IntParam(q, "id"))).ToString(Formatting.None);
				case "getAppliUpdate":
				{
					Scope s = GetScope(q);
					return List("appli", Load("applications").Where(a => s == null || Id(a) == s.App), q, Clean);
				}
				case "getPackUpdate":
				{
					Scope s = GetScope(q);
					return List("packs", Load("packs").Where(p => s == null || s.Packs.Contains(Id(p))), q, Clean);
				}
				case "getBaladeUpdate":
				{
					Scope s = GetScope(q);
					var notes = Load("notes");
					var comments = Load("comments");
					return List("balades", Load("walks").Where(w => s == null || s.Walks.Contains(Id(w))), q, w => Rated(w, notes, comments));
				}
				case "getPoiUpdate":
				{
					Scope s = GetScope(q);
					var notes = Load("notes");
					var comments = Load("comments");
					var walks = Load("walks");
					return List("pois", Load("pois").Where(p => s == null || s.Pois.Contains(Id(p))), q, p => PoiOut(p, walks, notes, comments));
				}
				case "getSponsorUpdate":
				{
					Scope s = GetScope(q);
					return List(null, Load("sponsors").Where(o => s == null || s.Sponsors.Contains(Id(o))), q, o => o["id"]);
				}
				case "getSponsor":
					return Clean(Find("sponsors", IntParam(q, "id"))).ToString(Formatting.None);
				case "getNote":
				{
					int id = ItemParam(q);
					return NoteJson(id);
				}
				case "getComment":
				{
					int id = ItemParam(q);
					var list = Load("comments").Where(c => Id(c) == id)
						.OrderByDescending(c => (string)c["date"], StringComparer.Ordinal)
						.ThenByDescending(c => (int)c["comment_id"])
						.Select(c => new JObject {
							["comment_id"] = c["comment_id"], ["author"] = c["author"], ["author_email"] = c["author_email"],
							["content"] = c["content"], ["date"] = c["date"], ["note_moy"] = c["note_moy"] });
					return new JObject { ["liste_comment"] = new JArray(list) }.ToString(Formatting.None);
				}
				case "setNote":
				{
					RequirePost(method);
					int id = ItemParam(q);
					double note = NoteParam(q);
					var notes = Load("notes");
					notes.Add(new JObject { ["id"] = id, ["note"] = Number(note), ["date"] = Now() });
					Save("notes", notes);
					return NoteJson(id);
				}
				case "setComment":
				{
					RequirePost(method);
					int id = ItemParam(q);
					string content = q["content"] ?? "";
					if (content.Trim().Length == 0)
						throw new Failure(400, "empty content");
					var comments = Load("comments");
					int commentId = comments.Select(c => (int)c["comment_id"]).DefaultIfEmpty(0).Max() + 1;
					comments.Add(new JObject {
						["comment_id"] = commentId, ["id"] = id, ["author"] = q["author"] ?? "",
						["author_email"] = q["author_email"] ?? "", ["content"] = content, ["date"] = Now(), ["note_moy"] = 0 });
					Save("comments", comments);
					type = "text/plain; charset=utf-8";
					return commentId.ToString(Inv);
				}
				case "setCommentNote":
				{
					RequirePost(method);
					int commentId = IntParam(q, "id");
					double note = NoteParam(q);
					var comments = Load("comments");
					JObject c = comments.FirstOrDefault(o => (int)o["comment_id"] == commentId);
					if (c == null)
						throw new Failure(404, "no comment " + commentId);
					c["note_moy"] = Number(note);
					Save("comments", comments);
					return NoteJson(Id(c));
				}
				case "setChrono":
				{
					RequirePost(method);
					int id = IntParam(q, "id");
					Find("walks", id);
					int time = IntParam(q, "time");
					var chronos = Load("chronos");
					var chrono = new JObject {
						["id"] = id, ["login"] = q["login"] ?? "", ["time"] = time, ["date"] = Now() };
					chronos.Add(chrono);
					Save("chronos", chronos);
					return chrono.ToString(Formatting.None);
				}
				default:
					throw new Failure(400, "unknown request json=" + action);
			}
		}

		/// <summary>
		/// With date: the items changed on or after that day (yyyyMMdd; empty = all), shaped; without: their ids.
		/// </summary>
		static string List(string key, IEnumerable<JObject> items, NameValueCollection q, Func<JObject, JToken> shape)
		{
			string date = q["date"];
			JArray result;
			// Without a date the answer is the bare ids, unshaped. An empty date leaves since at
			// MinValue, so every item passes. An item with no modified field gets MaxValue from
			// Modified, so any date lists it.
			if (date == null)
				result = new JArray(items.Select(o => o["id"]));
			else
			{
				DateTime since = DateTime.MinValue;
				if (date.Length > 0 && !DateTime.TryParseExact(date, "yyyyMMdd", Inv, DateTimeStyles.None, out since))
					throw new Failure(400, "bad date " + date);
				result = new JArray(items.Where(o => Modified(o) >= since).Select(shape));
			}
			return key == null ? result.ToString(Formatting.None) : new JObject { [key] = result }.ToString(Formatting.None);
		}

		static DateTime Modified(JObject o)
		{
			string m = (string)o["modified"];
			return m == null ? DateTime.MaxValue : DateTime.Parse(m, Inv);
		}

		/// <summary>What an application's requests cover: its packs and its other packs (Ailleurs), their walks
		/// and POIs, the POIs of those walks, its sponsors and the sponsors those walks and POIs name.</summary>
		sealed class Scope
		{
			public int App;
			public HashSet<int> Packs = new HashSet<int>(), Walks = new HashSet<int>(), Pois = new HashSet<int>(), Sponsors = new HashSet<int>();
		}

		Scope GetScope(NameValueCollection q)
		{
			if (string.IsNullOrEmpty(q["appli_id"]))
				return null;
			var s = new Scope { App = IntParam(q, "appli_id") };
			JObject app = Load("applications").FirstOrDefault(a => Id(a) == s.App);
			if (app == null)
				return s;
			s.Packs.UnionWith(Ints(app, "packs").Concat(Ints(app, "packs_ailleursenfrance")));
			foreach (JObject p in Load("packs").Where(p => s.Packs.Contains(Id(p))))
			{
				s.Walks.UnionWith(Ints(p, "balades"));
				s.Pois.UnionWith(Ints(p, "poi"));
			}
			var walks = Load("walks").Where(w => s.Walks.Contains(Id(w))).ToList();
			foreach (JObject w in walks)
				s.Pois.UnionWith(Ints(w, "pois"));
			if (app["sponsors"] is JArray sponsors)
				s.Sponsors.UnionWith(sponsors.Select(e => (int)e["sponsor"]));
			foreach (JObject o in walks.Concat(Load("pois").Where(p => s.Pois.Contains(Id(p)))))
				if (o["sponsor_id"] != null && o["sponsor_id"].Type == JTokenType.Integer)
					s.Sponsors.Add((int)o["sponsor_id"]);
			return s;
		}

		/// <summary>A walk (or POI) as served: stored fields plus its average rating (note_moy) and note.</summary>
		static JObject Rated(JObject item, List<JObject> notes, List<JObject> comments)
		{
			JObject o = Clean(item);
			double avg = Rating(Id(item), notes, comments).Average;
			// For notes 4 and 5 the average is 4.5, so note gets 4 (the cast truncates) and
			// note_moy gets 4.5.
			o["note"] = (int)avg;
			o["note_moy"] = Math.Round(avg, 1);
			return o;
		}

		/// <summary>A POI as served: also the ids (as strings) of the walks that list it.</summary>
		static JObject PoiOut(JObject poi, List<JObject> walks, List<JObject> notes, List<JObject> comments)
		{
			JObject o = Rated(poi, notes, comments);
			int id = Id(poi);
			o["balades"] = new JArray(walks.Where(w => Ints(w, "pois").Contains(id)).Select(w => Id(w).ToString(Inv)));
			return o;
		}

		struct Votes
		{
			public int Count;
			public double Sum;
			public string Last;
			public double Average { get { return Count == 0 ? 0 : Sum / Count; } }
		}

		/// <summary>The votes for a walk or POI: the notes posted with setNote and the rated comments.</summary>
		static Votes Rating(int id, List<JObject> notes, List<JObject> comments)
		{
			var v = new Votes { Last = "" };
			var all = notes.Where(n => Id(n) == id).Select(n => ((double)n["note"], (string)n["date"]))
				.Concat(comments.Where(c => Id(c) == id && ((double?)c["note_moy"] ?? 0) > 0)
					.Select(c => ((double)c["note_moy"], (string)c["date"])));
			foreach (var (note, date) in all)
			{
				v.Count++;
				v.Sum += note;
				if (string.CompareOrdinal(date ?? "", v.Last) > 0)
					v.Last = date;
			}
			return v;
		}

		string NoteJson(int id)
		{
			Votes v = Rating(id, Load("notes"), Load("comments"));
			return new JObject {
				["note_moy"] = v.Average.ToString("0.0", Inv), ["nb_votants"] = v.Count, ["last_voted"] = v.Last
			}.ToString(Formatting.None);
		}

		// --- parameters ---

		static void RequirePost(string method)
		{
			if (method != "POST")
				throw new Failure(405, "POST expected");
		}

		static int IntParam(NameValueCollection q, string name)
		{
			int v;
			if (!int.TryParse(q[name], NumberStyles.Integer, Inv, out v))
				throw new Failure(400, "missing or bad " + name);
			return v;
		}

		/// <summary>The id parameter, naming a walk or a POI (they share one id space).</summary>
		int ItemParam(NameValueCollection q)
		{
			int id = IntParam(q, "id");
			if (!Load("walks").Any(w => Id(w) == id) && !Load("pois").Any(p => Id(p) == id))
				throw new Failure(404, "no walk or POI " + id);
			return id;
		}

		static double NoteParam(NameValueCollection q)
		{
			double v;
			if (!double.TryParse((q["note"] ?? "").Replace(',', '.'), NumberStyles.Float, Inv, out v) || v < 0 || v > 5)
				throw new Failure(400, "missing or bad note (0 to 5)");
			return v;
		}

		/// <summary>
		/// Whole notes are stored as integers, so 4.0 is saved as 4 and 3.5 stays 3.5.
		/// </summary>
		static JToken Number(double d) { return d == Math.Floor(d) ? new JValue((long)d) : new JValue(d); }

		static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv); }

		// --- data ---

		static int Id(JObject o) { return (int)o["id"]; }

		static IEnumerable<int> Ints(JObject o, string key)
		{
			return o[key] is JArray a ? a.Select(t => (int)t) : Enumerable.Empty<int>();
		}

		/// <summary>The stored item without the server's own field (modified).</summary>
		static JObject Clean(JObject o)
		{
			var copy = (JObject)o.DeepClone();
			copy.Remove("modified");
			return copy;
		}

		JObject Find(string name, int id)
		{
			JObject o = Load(name).FirstOrDefault(x => Id(x) == id);
			if (o == null)
				throw new Failure(404, "no " + name + " item " + id);
			return o;
		}

		string DataFile(string name) { return Path.Combine(DataDir, name + ".json"); }

		List<JObject> Load(string name)
		{
			string path = DataFile(name);
			if (!File.Exists(path))
				return new List<JObject>();
			return JArray.Parse(File.ReadAllText(path)).Children<JObject>().ToList();
		}

		void Save(string name, List<JObject> items)
		{
			string path = DataFile(name);
			// The data file is replaced by moving a finished .tmp file over it, rather than being
			// rewritten in place.
			File.WriteAllText(path + ".tmp", new JArray(items).ToString(Formatting.Indented) + "\n", new UTF8Encoding(false));
			File.Move(path + ".tmp", path, true);
		}

		byte[] ReadFile(string rel, out string type)
		{
			string root = Path.Combine(DataDir, "files") + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(rel)));
			if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
				throw new Failure(404, "no file " + rel);
			switch (Path.GetExtension(full).ToLowerInvariant())
			{
				case ".png": type = "image/png"; break;
				case ".jpg": case ".jpeg": type = "image/jpeg"; break;
				case ".gpx": type = "application/gpx+xml"; break;
				case ".zip": type = "application/zip"; break;
				default: type = "application/octet-stream"; break;
			}
			return File.ReadAllBytes(full);
		}
	}
}
