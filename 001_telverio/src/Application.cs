using System.Collections.Generic;
using SQLite;

namespace telverio
{
	[Table ("Application")]
	public class Application
	{
		public const string LOGCAT = "telverio";

		[PrimaryKey]
		[Column ("id")]
		public int id { get; set; }

		[Column ("name")]
		public string name { get; set; }

		[Column ("Default_Pack_Id")]
		public int Default_Pack_Id { get; set; }

		public Pack Default_Pack {
			get {
				return DatabaseManager.Instance.GetPackById(Default_Pack_Id);
			}
		}

		public List<int> packs = new List<int>();
		public List<int> packs_ailleursenfrance = new List<int>();
		public List<Espace_Sponsor> sponsors = new List<Espace_Sponsor>();

		public void ClearPacks()
		{
			packs.Clear();
		}

		public void ClearOtherPacks()
		{
			packs_ailleursenfrance.Clear();
		}
	}

	/// <summary>
	/// A sponsor's display space, as the application JSON gives it; stored by SQL in Espace_Sponsor(sponsor_id, espace).
	/// </summary>
	public class Espace_Sponsor
	{
		public int sponsor;
		public string type_affichage;
	}

	[Table ("POI_Classification")]
	public class POI_Classification
	{
		[PrimaryKey]
		[Column ("id")]
		public int id { get; set; }

		[Column ("name")]
		public string name { get; set; }
	}

	/// <summary>
	/// A favourite: the id of a walk or of a POI (they share one id space).
	/// </summary>
	[Table ("MyBalades")]
	public class MyBalades
	{
		[PrimaryKey]
		[Column ("id_balade")]
		public int id_balade { get; set; }

		public MyBalades() {}

		public MyBalades(Balade b)
		{
			id_balade = b.id;
		}

		public MyBalades(POI p)
		{
			id_balade = p.id;
		}
	}

	[Table ("Illustration")]
	public class Illustration
	{
		[PrimaryKey]
		[Column ("url")]
		public string url { get; set; }

		public Illustration() {}

		public Illustration(string url)
		{
			this.url = url;
		}

		/// <summary>
		/// The downloaded file in ILLUSTRATIONS when it is there, else the url.
		/// </summary>
		public string uri {
			get {
				if (string.IsNullOrEmpty(url))
					return url;
				string file = System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ILLUSTRATIONS), System.IO.Path.GetFileName(url));
				return System.IO.File.Exists(file) ? file : url;
			}
		}
	}

	public class Comment : Java.Lang.Object
	{
		public string author;
		public string author_email;
		public string content;
		public string date;
		public float note_moy;
		public int comment_id;
	}

	public class ListComment
	{
		public List<Comment> liste_comment = new List<Comment>();
	}
}
