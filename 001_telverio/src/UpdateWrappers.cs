/*
 * Each Update class wraps one list under the name of its JSON key (appli, packs or balades). The
 * Ids forms carry ids only, and the Simple forms carry flat records. UpdateApplications,
 * UpdatePacks and UpdateBalades carry full model objects. Every list starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace telverio
{
	// The JSON forms of the content service's update answers.

	public class UpdateApplications
	{
		public List<Application> appli = new List<Application>();
	}

	/// <summary>
	/// Only the ids of applications, under the same appli key as UpdateApplications.
	/// </summary>
	public class UpdateApplicationsIds
	{
		public List<int> appli = new List<int>();
	}

	/// <summary>
	/// A pack with its walks and POIs given as id lists; sponsor_id may be null.
	/// </summary>
	public class SimplePack
	{
		public int id { get; set; }
		public string title { get; set; }
		public int? sponsor_id { get; set; }
		public List<int> balades = new List<int>();
		public List<int> poi = new List<int>();
	}

	public class UpdateSimplePacks
	{
		public List<SimplePack> packs = new List<SimplePack>();
	}

	public class UpdatePacks
	{
		public List<Pack> packs = new List<Pack>();
	}

	public class UpdatePacksIds
	{
		public List<int> packs = new List<int>();
	}

	/// <summary>
	/// Same members as Balade under the same names, minus sponsor_id and lastNoteUpdate, with no
	/// database or XML attributes; pois here is a plain list, with no lazy loading.
	/// </summary>
	public class SimpleBalade
	{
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
		/// <summary>
		/// note_moy is carried here, while Balade keeps it out of its table.
		/// </summary>
		public float note_moy { get; set; }
		public List<string> activities = new List<string>();
		public List<string> illustrations = new List<string>();
		public List<int> environnements = new List<int>();
		public List<int> pois = new List<int>();
	}

	public class UpdateSimpleBalades
	{
		public List<SimpleBalade> balades = new List<SimpleBalade>();
	}

	public class UpdateBalades
	{
		public List<Balade> balades = new List<Balade>();
	}

	public class UpdateBaladesIds
	{
		public List<int> balades = new List<int>();
	}
}
