
/*
 * Each class is one many-to-many link whose two properties name the ids it joins. No key is
 * declared, so the classes themselves do not stop a pair from being stored twice. Constructors,
 * where present, copy the id of the owning object and take the other side's id as given. The
 * parameterless ones let a mapper create empty rows and fill them.
 */
namespace telverio
{
	// The link tables of the content database, one row per pair.

	public class Application_has_Pack
	{
		public int id_application { get; set; }
		public int id_pack { get; set; }

		public Application_has_Pack() {}

		/// <summary>
		/// Only the application's id is kept; with the new Application() that Main.MainApplication
		/// returns when no application matches, the link gets id_application 0.
		/// </summary>
		public Application_has_Pack(Application a, int id_pack)
		{
			id_application = a.id;
			this.id_pack = id_pack;
		}
	}

	public class Application_has_OtherPack
	{
		public int id_application { get; set; }
		public int id_pack { get; set; }

		public Application_has_OtherPack() {}

		public Application_has_OtherPack(Application a, int id_pack)
		{
			id_application = a.id;
			this.id_pack = id_pack;
		}
	}

	public class Sponsor_has_Application
	{
		public int id_application { get; set; }
		public int id_sponsor { get; set; }

		public Sponsor_has_Application() {}

		public Sponsor_has_Application(Application a, int id_sponsor)
		{
			id_application = a.id;
			this.id_sponsor = id_sponsor;
		}
	}

	/// <summary>
	/// It has no constructor, so rows are filled by setting both properties, as with the other
	/// constructorless links below.
	/// </summary>
	public class Sponsor_has_Pack
	{
		public int id_pack { get; set; }
		public int id_sponsor { get; set; }
	}

	public class Pack_has_Balade
	{
		public int id_pack { get; set; }
		public int id_balade { get; set; }

		public Pack_has_Balade() {}

		public Pack_has_Balade(Pack p, int id_balade)
		{
			id_pack = p.id;
			this.id_balade = id_balade;
		}
	}

	public class Pack_has_POI
	{
		public int id_pack { get; set; }
		public int id_poi { get; set; }

		public Pack_has_POI() {}

		public Pack_has_POI(Pack p, int id_poi)
		{
			id_pack = p.id;
			this.id_poi = id_poi;
		}
	}

	public class Pack_has_Espace_Sponsor
	{
		public int id_pack { get; set; }
		public int id_espace_sponsor { get; set; }
	}

	public class Balade_Has_POI
	{
		public int id_balade { get; set; }
		public int id_poi { get; set; }

		public Balade_Has_POI() {}

		public Balade_Has_POI(Balade b, int id_poi)
		{
			id_balade = b.id;
			this.id_poi = id_poi;
		}

		/// <summary>
		/// The argument order is reversed from the constructor above: the POI object comes first
		/// and the walk id second.
		/// </summary>
		public Balade_Has_POI(POI p, int baladeId)
		{
			id_balade = baladeId;
			id_poi = p.id;
		}
	}

	public class Balade_has_Illustration
	{
		public int id_balade { get; set; }
		/// <summary>
		/// This holds the url itself, the same value that is Illustration's primary key, rather
		/// than a numeric id.
		/// </summary>
		public string url_illustration { get; set; }

		public Balade_has_Illustration() {}

		public Balade_has_Illustration(Balade b, string url)
		{
			id_balade = b.id;
			url_illustration = url;
		}
	}

	public class Balade_has_Activite
	{
		public int id_balade { get; set; }
		public string activite { get; set; }

		public Balade_has_Activite() {}

		public Balade_has_Activite(Balade b, string activite)
		{
			id_balade = b.id;
			this.activite = activite;
		}
	}

	public class Balade_Has_Environnement
	{
		public int id_balade { get; set; }
		public int id_environnement { get; set; }
	}

	public class Balade_Has_Espace_Sponsor
	{
		public int id_balade { get; set; }
		public int id_espace_sponsor { get; set; }
	}

	public class POI_has_Illustration
	{
		public int id_poi { get; set; }
		public string url_illustration { get; set; }

		public POI_has_Illustration() {}

		public POI_has_Illustration(POI p, string url)
		{
			id_poi = p.id;
			url_illustration = url;
		}
	}

	public class POI_Has_Espace_Sponsor
	{
		public int id_poi { get; set; }
		public int id_espace_sponsor { get; set; }
	}
}
