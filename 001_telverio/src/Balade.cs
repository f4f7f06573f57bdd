/*
 * Holds a walk as the content database stores it, one property per column. The related data (POIs,
 * activities, illustrations, sponsor, favourite state) comes from DatabaseManager when first read,
 * and most of it is then kept in private fields. The start point is parsed from
 * georeferencement_sy_rendre, which gives BDDObject.distance its coordinates. The track comes from
 * a GPX file in the app's GPX folder, and its download is queued while the file is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using SQLite;

namespace telverio
{
	[System.Serializable]
	[Table ("Balade")]
	public class Balade : BDDObject
	{
		/// <summary>
		/// One track point, read from the point's lat and lon attributes with the invariant
		/// culture.
		/// </summary>
		public class Coord
		{
			public double lat;
			public double lon;
		}

		[PrimaryKey]
		[Column ("id")]
		public int id { get; set; }
		public string title { get; set; }
		public string secondTitle { get; set; }
		public string shortTitle { get; set; }
		public string resume { get; set; }
		public string content { get; set; }
		public string editeur { get; set; }
		public string auteur { get; set; }
		public int note { get; set; }
		public string status { get; set; }
		public string informations_pratiques_internet { get; set; }
		public string illustration_avant_achat_url { get; set; }
		public string illustration_image_principale_url { get; set; }
		public string illustration_image_miniature_url { get; set; }
		public string illustration_carrousel_url { get; set; }
		public string georeferencement_sy_rendre { get; set; }
		public string georeferencement_code_postal { get; set; }
		public string georeferencement_pays { get; set; }
		public string georeferencement_commune { get; set; }
		public string georeferencement_departement2 { get; set; }
		public string georeferencement_nom_du_fichier_gpx { get; set; }
		public string caracteristiques_parcours_distance { get; set; }
		public string caracteristiques_parcours_enfants { get; set; }
		public string caracteristiques_parcours_duree { get; set; }
		public string caracteristiques_parcours_dureemax { get; set; }
		public string caracteristiques_parcours_denivelle { get; set; }
		public string caracteristiques_parcours_niveau { get; set; }
		public string caracteristiques_parcours_niveau_unique { get; set; }
		public string lieudepart { get; set; }
		public string balisage { get; set; }
		public int? sponsor_id { get; set; }

		/// <summary>
		/// Kept out of the table by [Ignore], so a walk read from the database has 0 here until
		/// something sets it.
		/// </summary>
		[Ignore]
		public float note_moy { get; set; }

		public int lastNoteUpdate = 0;

		[XmlIgnoreAttribute]
		public List<string> activities = new List<string>();
		[XmlIgnoreAttribute]
		public List<string> illustrations = new List<string>();
		/// <summary>
		/// Null means not loaded yet. The setter lets an update supply the ids directly, and an
		/// empty list counts as loaded, so it never triggers a database read.
		/// </summary>
		private List<int> _pois;
		/// <summary>
		/// The ids of the walk's POIs; a walk read from the database takes them from Balade_Has_POI.
		/// </summary>
		[XmlIgnoreAttribute]
		[Ignore]
		public List<int> pois {
			get {
				if (_pois == null)
				{
					_pois = DatabaseManager.Instance.GetPoisOfBalade(this);
				}
				return _pois;
			}
			set { _pois = value; }
		}
		[XmlIgnoreAttribute]
		public List<int> environnements = new List<int>();

		/// <summary>
		/// The walk's activities; a walk read from the database takes them from Balade_has_Activite.
		/// </summary>
		[XmlIgnoreAttribute]
		public List<string> activitiesList {
			get {
				// An empty list is treated like a missing one, so a walk with no activities asks
				// DatabaseManager again on every read.
				if (activities == null || activities.Count == 0)
				{
					activities = DatabaseManager.Instance.GetActivite(id);
				}
				return activities;
			}
		}

		private List<POI> _poisObj = null;
		[XmlIgnoreAttribute]
		public List<POI> poisObj {
			get {
				if (_poisObj == null)
				{
					_poisObj = DatabaseManager.Instance.GetPoisObjOfBalade(this);
				}
				return _poisObj;
			}
		}

		private List<Illustration> _illustrationsObjects = null;
		[XmlIgnoreAttribute]
		public List<Illustration> illustrationsObjects {
			get {
				// Reloads whenever the cached count differs from illustrations.Count, so a change
				// to the url list makes the next read fetch again.
				if ((_illustrationsObjects == null) || (_illustrationsObjects.Count != illustrations.Count)) {
					_illustrationsObjects = DatabaseManager.Instance.GetIllustrationsOfBalade(this);
				}
				return _illustrationsObjects;
			}
		}

		private Illustration _illustration_image_miniature = null;
		[XmlIgnoreAttribute]
		public Illustration illustration_image_miniature {
			get {
				// Only a non-null result is cached; a null from GetIllustration is asked for again
				// on the next read, as for the carrousel picture below.
				if (_illustration_image_miniature == null)
				{
					_illustration_image_miniature = DatabaseManager.Instance.GetIllustration(illustration_image_miniature_url);
				}
				return _illustration_image_miniature;
			}
		}

		private Illustration _illustration_image_carrousel = null;
		[XmlIgnoreAttribute]
		public Illustration illustration_image_carrousel {
			get {
				if (_illustration_image_carrousel == null)
				{
					_illustration_image_carrousel = DatabaseManager.Instance.GetIllustration(illustration_carrousel_url);
				}
				return _illustration_image_carrousel;
			}
		}

		[XmlIgnoreAttribute]
		public Sponsor Sponsor {
			get {
				// Not cached: each read asks DatabaseManager. It is null when sponsor_id has no
				// value.
				return sponsor_id.HasValue ? DatabaseManager.Instance.GetSponsor(sponsor_id.Value) : null;
			}
		}

		public bool IsOneOfMyFavourite {
			get {
				return DatabaseManager.Instance.IsBaladOneOfMyFavourites(this);
			}
		}

		public bool is_parcours_enfants {
			get {
				// True for exactly "1", or for "oui" or "true" in any case: "Oui" gives true,
				// while "0", "non" or null give false.
				string v = caracteristiques_parcours_enfants;
				return v != null && (v == "1" || v.Equals("oui", StringComparison.OrdinalIgnoreCase) || v.Equals("true", StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>
		/// The start point, parsed from georeferencement_sy_rendre ("lat,lon") as POI does; 0 when the walk is not placed.
		/// </summary>
		[Ignore]
		public override double latitude
		{
			get { return GeoPart(0); }
			// The value is discarded, so the position always comes from
			// georeferencement_sy_rendre.
			set { }
		}

		[Ignore]
		public override double longitude
		{
			get { return GeoPart(1); }
			set { }
		}

		/// <summary>
		/// Takes the index-th comma-separated part, trimmed, parsing only a sign and a decimal
		/// point. "45.76, 4.83" gives 45.76 for 0 and 4.83 for 1. A part that is missing or does
		/// not parse gives 0, so "45.76" alone gives longitude 0.
		/// </summary>
		private double GeoPart(int index)
		{
			double res = 0;
			if (String.IsNullOrEmpty(georeferencement_sy_rendre))
				return res;
			string[] parts = georeferencement_sy_rendre.Split(',');
			if (parts.Length > index)
				double.TryParse(parts[index].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out res);
			return res;
		}

		private List<Coord> _coordGpx = null;
		/// <summary>
		/// The track points of the walk's GPX file in the GPX folder; null while the file is missing
		/// (its download is queued then).
		/// </summary>
		[XmlIgnoreAttribute]
		public List<Coord> coordGpx {
			get {
				// Once loaded, the list is kept. While the file is missing, each read queues the
				// download again and returns null, and an empty file name returns null without
				// queueing.
				if (_coordGpx == null && !String.IsNullOrEmpty(georeferencement_nom_du_fichier_gpx))
				{
					// Only the file-name part is used, so "tracks/walk.gpx" is looked up as
					// walk.gpx in the GPX folder.
					string path = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.GPX), Path.GetFileName(georeferencement_nom_du_fichier_gpx));
					if (File.Exists(path))
					{
						List<Coord> coords = new List<Coord>();
						foreach (XElement pt in XDocument.Load(path).Descendants())
						{
							// Matching on the local name makes any GPX namespace work. Track and
							// route points are kept in document order, and all other elements are
							// skipped.
							if (pt.Name.LocalName != "trkpt" && pt.Name.LocalName != "rtept")
								continue;
							coords.Add(new Coord() {
								lat = double.Parse((string)pt.Attribute("lat"), CultureInfo.InvariantCulture),
								lon = double.Parse((string)pt.Attribute("lon"), CultureInfo.InvariantCulture)
							});
						}
						_coordGpx = coords;
					}
					else
						DownloadManager.AddGPXUrlToDownload(georeferencement_nom_du_fichier_gpx);
				}
				return _coordGpx;
			}
		}
	}
}
