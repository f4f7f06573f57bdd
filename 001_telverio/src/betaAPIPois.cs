/*
 * Defines the data shapes for points of interest, packs and sponsors, in two kinds. Plain transfer
 * classes carry lists of records or ids. SQLite-mapped table classes keep foreign keys and image
 * URLs as columns and turn them into Sponsor, Illustration, Balade and POI objects through
 * DatabaseManager.Instance when first read, holding the result in private fields. Refresh flags
 * start true so the first read always loads, while a few getters query again on every read. POI
 * also derives coordinates, a sortable date key and an icon file path from its text columns, and
 * offers cached copies of its columns that freeze on first read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Globalization;
using SQLite;
using Newtonsoft.Json;

namespace telverio
{
    /// <summary>
    /// Flat copy of the POI columns with no table mapping and no lazy loading. balades and
    /// illustrations are public fields that start as empty lists, so a record that omits them still
    /// yields empty lists rather than null.
    /// </summary>
    [System.Serializable]
    public class SimplePoi
    {
        public SimplePoi()
        {
        }
        
        public int id { get; set; }
        public string title { get; set; }
        public string secondTitle { get; set; }
        public string shortTitle { get; set; }
        public string content { get; set; }
        
        public string famille_ico { get; set; }
        public string nom_ico { get; set; }
        
        public int note { get; set; }
        
        public string intro { get; set; }
        
        public string date { get; set; }
        public string audio { get; set; }
        public string duree_audio { get; set; }
        public string video { get; set; }
        
        public string georeferencement_numero { get; set; }
        public string georeferencement_rue { get; set; }
        public string georeferencement_cp { get; set; }
        public string georeferencement_ville { get; set; }
        public string georeferencement_departement2 { get; set; }
        public string georeferencement_sy_rendre { get; set; }
        
        
        public string illustration_avant_achat_url { get; set; }
        public string illustration_image_principale_url { get; set; }
        public string illustration_image_miniature_url { get; set; }
        public string illustration_image_carrousel_url { get; set; }

        /// <summary>
        /// Holds plain strings, unlike POI, whose related balades are also exposed as loaded
        /// objects.
        /// </summary>
        public System.Collections.Generic.List<string> balades = new System.Collections.Generic.List<string>();

        public System.Collections.Generic.List<string> illustrations = new System.Collections.Generic.List<string>();
        
        public int diffusion_classification_Id { get; set; }
        
        public string informations_pratiques_internet { get; set; }
        public string informations_pratiques_telephone { get; set; }
        public string informations_pratiques_email { get; set; }
        public string informations_pratiques_horaires { get; set; }
        public string informations_pratiques_tarif { get; set; }
        public string informations_pratiques_lien_application { get; set; }

        /// <summary>
        /// A float here, while Note carries the same average as a string.
        /// </summary>
        public float note_moy { get; set; }
    }

    /// <summary>
    /// Wrapper whose single field carries a list of SimplePoi records under the pois member name.
    /// </summary>
    [System.Serializable]
    public class UpdateSimplePOIs
    {
        public UpdateSimplePOIs()
        {
        }

        public List<SimplePoi> pois = new List<SimplePoi>();
    }
    
    /// <summary>
    /// Same shape as UpdateSimplePOIs but with full table-mapped POI objects, so reading their lazy
    /// properties after deserialisation will hit DatabaseManager.
    /// </summary>
    [System.Serializable]
    public class UpdatePOIs
    {
        public UpdatePOIs()
        {
        }

        public List<POI> pois = new List<POI>();
    }

    /// <summary>
    /// Carries each POI as one string inside an UpdatePOIstringTmp item rather than as structured
    /// fields.
    /// </summary>
    [System.Serializable]
    public class UpdatePOIstring
    {
        public UpdatePOIstring()
        {
        }

        public List<UpdatePOIstringTmp> pois = new List<UpdatePOIstringTmp>();
    }
    
    [System.Serializable]
    public class UpdatePOIstringTmp
    {
        public UpdatePOIstringTmp()
        {
        }
        public string poistring { get; set; }
    }
    
    /// <summary>
    /// Ids only; the list starts empty, so an absent member gives an empty list and not null.
    /// </summary>
    [System.Serializable]
    public class UpdatePOIsIds
    {
        public UpdatePOIsIds()
        {
        }

        public List<int> pois = new List<int>();
    }
    
    /// <summary>
    /// Sponsor records grouped under the sponsors member name.
    /// </summary>
    [System.Serializable]
    public class UpdateSponsors
    {
        public UpdateSponsors()
        {
        }

        public List<Sponsor> sponsors = new List<Sponsor>();
    }
    
    /// <summary>
    /// Sponsor ids only, mirroring UpdatePOIsIds.
    /// </summary>
    [System.Serializable]
    public class UpdateSponsorsIds
    {
        public UpdateSponsorsIds()
        {
        }

        public List<int> sponsors = new List<int>();
    }
    
    /// <summary>
    /// Groups two link tables in one payload, sponsor-to-application and application-to-pack rows,
    /// each defaulting to an empty list.
    /// </summary>
    [System.Serializable]
    public class UpdateContenusApplications
    {
        public UpdateContenusApplications()
        {
        }

        public List<Sponsor_has_Application> sponsors_have_applications = new List<Sponsor_has_Application>();

        public List<Application_has_Pack> applications_have_packs = new List<Application_has_Pack>();
    }
    
    /// <summary>
    /// Groups the four link tables whose rows involve packs: balades, POIs, sponsors and sponsor
    /// spaces.
    /// </summary>
    [System.Serializable]
    public class UpdateContenusPacks
    {
        public UpdateContenusPacks()
        {
        }

        public List<Pack_has_Balade> packs_have_balades = new List<Pack_has_Balade>();

        public List<Pack_has_POI> packs_have_pois = new List<Pack_has_POI>();

        public List<Sponsor_has_Pack> sponsors_have_packs = new List<Sponsor_has_Pack>();
        
        public List<Pack_has_Espace_Sponsor> packs_have_espaces = new List<Pack_has_Espace_Sponsor>();
        
    }
    
    /// <summary>
    /// Groups the link tables whose rows involve balades: POIs, illustrations, environments and
    /// sponsor spaces.
    /// </summary>
    [System.Serializable]
    public class UpdateContenusBalades
    {
        public UpdateContenusBalades()
        {
        }

        public List<Balade_Has_POI> balades_have_pois = new List<Balade_Has_POI>();

        public List<Balade_has_Illustration> balades_have_illustrations = new List<Balade_has_Illustration>();

        public List<Balade_Has_Environnement> balades_have_environnements = new List<Balade_Has_Environnement>();
        
        public List<Balade_Has_Espace_Sponsor> balades_have_espace_sponsor = new List<Balade_Has_Espace_Sponsor>();
    }
    
    /// <summary>
    /// Groups the link tables whose rows involve POIs: illustrations and sponsor spaces.
    /// </summary>
    [System.Serializable]
    public class UpdateContenusPois
    {
        public UpdateContenusPois()
        {
        }

        public List<POI_has_Illustration> pois_have_illustrations = new List<POI_has_Illustration>();
        
        public List<POI_Has_Espace_Sponsor> pois_have_espace_sponsor = new List<POI_Has_Espace_Sponsor>();
    }

    /// <summary>
    /// Rating summary. note_moy is text here while POI.note_moy is a float, so a consumer has to
    /// convert between them.
    /// </summary>
    public class Note
    {
        public Note()
        {
        }

        public string note_moy { get; set; }
        public int nb_votants { get; set; }
        public string last_voted { get; set; }
    }

    /// <summary>
    /// Table-mapped pack that stores only ids and URLs in columns. Its sponsor, balades, POIs and
    /// main image are fetched through DatabaseManager.Instance on demand.
    /// </summary>
    [System.Serializable]
    [Table ("Pack")]
    public class Pack : BDDObject
    {
        [PrimaryKey]
        [Column ("id")]
        public int id { get; set; }

        [Column ("title")]
        public string title { get; set; }

        /// <summary>
        /// Cache for the sponsor property. It is not a column, so a fresh Pack always fetches the
        /// sponsor again on first read.
        /// </summary>
        private Sponsor _sponsor = null;
        [Column ("sponsor_id")]
        public int? sponsor_id { get; set; }

        /// <summary>
        /// Returns the cached sponsor when present, otherwise looks it up by sponsor_id. With no
        /// sponsor_id it returns null without querying. A null lookup result is not remembered, so
        /// the next read queries again.
        /// </summary>
        [XmlIgnoreAttribute]
        [Ignore]
        public Sponsor sponsor {
            get {
                if (_sponsor != null)
                    return _sponsor;
                if (_sponsor == null)
                {
                    if (sponsor_id.HasValue)
                    {
                        _sponsor = DatabaseManager.Instance.GetSponsor(sponsor_id.Value);
                        return _sponsor;
                    }
                }
                if (!sponsor_id.HasValue)
                    return null;
                return null;
            }
        }

        /// <summary>
        /// needRefresh governs baladeID only. needRefreshObj is shared by baladesObj and poisObj,
        /// so whichever is read first clears it and the other reloads only if its own list is still
        /// null. Both flags start true so the first read loads.
        /// </summary>
        public bool needRefresh = true;
        public bool needRefreshObj = true;

        /// <summary>
        /// When true, the main illustration is built straight from image_principale_url instead of
        /// being looked up in the database.
        /// </summary>
        public bool isImageLocal = false;

        [Column ("image_principale_url")]
        public string image_principale_url { get; set; }

        private Illustration _illustration_image_principale = null;
        [XmlIgnoreAttribute]
        [Ignore]
        public Illustration illustration_image_principale {
            get {
                // Only a null cache triggers the lookup, so a found illustration is kept for the
                // life of the object.
                if (_illustration_image_principale == null)
                {
                    _illustration_image_principale = this.isImageLocal ? new Illustration(image_principale_url) : DatabaseManager.Instance.GetIllustration(image_principale_url);
                }
                // Fallback when the pack has no main image of its own. The result is returned but
                // not cached, so this walk repeats on every read. Reading baladesObj and poisObj
                // here can itself trigger database loads.
                if (_illustration_image_principale == null)
                {
                    // On parcourt les balades et POIs
                    foreach(Balade balade in baladesObj)
                    {
                        // Null entries in the loaded list are skipped rather than ending the
                        // search.
                        if (balade == null)
                            continue;
                        // Les balades ont une image dans carrousel
                        if (balade.illustration_image_carrousel != null &&
                            balade.illustration_image_carrousel.url != null &&
                            balade.illustration_image_carrousel.url.Count() > 0)
                        {
                            return balade.illustration_image_carrousel;
                        }
                    }
                    // POIs are tried only after every balade has failed. For each POI the
                    // carrousel image is preferred over the miniature, and the first usable one
                    // wins.
                    foreach(POI poi in poisObj)
                    {
                        if (poi == null)
                            continue;
                        // On prend image crousel ou la miniature des POIs
                        if (poi.illustration_image_carrousel != null &&
                            poi.illustration_image_carrousel.url != null &&
                            poi.illustration_image_carrousel.url.Count() > 0)
                        {
                            return poi.illustration_image_carrousel;
                        }

                        if (poi.illustration_image_miniature != null &&
                            poi.illustration_image_miniature.url != null &&
                            poi.illustration_image_miniature.url.Count() > 0)
                        {
                            return poi.illustration_image_miniature;
                        }
                    }
                }
                // Null when neither the pack nor any of its balades or POIs has a usable image.
                return _illustration_image_principale;
            }
            set{
                _illustration_image_principale = value;
            }
        }

        [XmlIgnoreAttribute]
        public List<int> balades;
        private List<int> _baladeID = null;
        /// <summary>
        /// Loads ids through GetBalades when missing or flagged. needRefresh is cleared before the
        /// load, so one flag only ever causes one reload.
        /// </summary>
        public List<int> baladeID {
            get {
                // GetBalades also replaces _baladesObj, so reading baladeID refreshes the object
                // list as a side effect, and a new shuffle can reorder both.
                if ((_baladeID == null) || needRefresh)
                {
                    needRefresh = false;
                    GetBalades();
                }
                return _baladeID;
            }
        }
        /// <summary>
        /// Read by GetBalades on every load, so each reload with shuffle on produces a new order.
        /// </summary>
        public bool shuffle = false;

        [XmlIgnoreAttribute]
        private List<Balade> _baladesObj = null;
        [XmlIgnoreAttribute]
        public List<Balade> baladesObj {
            get {
                // Uses the shared needRefreshObj flag; see the note on the flag fields.
                if ((_baladesObj == null) || needRefreshObj)
                {
                    needRefreshObj = false;
                    GetBalades();
                }
                return _baladesObj;
            }
        }

        /// <summary>
        /// Fetches the pack's balade ids, optionally shuffles them, then passes that same id list
        /// to the object query. The shuffle must come between the two calls for the shuffled order
        /// to reach the object query. Both caches are overwritten on every call.
        /// </summary>
        public void GetBalades()
        {
            _baladeID = DatabaseManager.Instance.GetBaladesIDOfPack (this);
            if (shuffle == true)
            {
                _baladeID.Shuffle ();
            }
            _baladesObj = DatabaseManager.Instance.GetBaladesOfPack (this, _baladeID);
        }

        /// <summary>
        /// The list starts empty. Nothing in this class fills it.
        /// </summary>
        [XmlIgnoreAttribute]
        public List<int> criteres_pack_de_balades_application = new List<int> ();

        [XmlIgnoreAttribute]
        public List<int> criteres_pack_de_poi_application = new List<int> ();

        [XmlIgnoreAttribute]
        public List<int> poi = new List<int> ();

        /// <summary>
        /// Unlike poi above, this list is not excluded from XML serialisation.
        /// </summary>
        public List<int> pois = new List<int> ();

        [XmlIgnoreAttribute]
        private List<POI> _poisObj = null;
        [XmlIgnoreAttribute]
        public List<POI> poisObj {
            get {
                // Same shared-flag rule as baladesObj. A reload here does not touch the balade
                // caches.
                if ((_poisObj == null) || needRefreshObj)
                {
                    needRefreshObj = false;
                    GetPOIs();
                }
                return _poisObj;
            }
        }

        /// <summary>
        /// Private, so only poisObj triggers it. The whole list is replaced on each call.
        /// </summary>
        private void GetPOIs()
        {
            _poisObj = DatabaseManager.Instance.GetPOIsOfPack (this);
        }
    }

    /// <summary>
    /// Table-mapped point of interest. Columns are plain auto-properties. Related balades,
    /// illustrations and sponsor load lazily, and position and sort keys are computed from text
    /// columns on each read.
    /// </summary>
    [System.Serializable]
    [Table ("Poi")]
    public class POI : BDDObject
    {
        public const string IDENTIFIER = "POI";
        /// <summary>
        /// The underscore fields below hold snapshots for the cached* properties, not storage for
        /// the auto-properties. -1 and null mean "not yet captured".
        /// </summary>
        private int _id = -1;
        [PrimaryKey]
        [Column ("id")]
        public int id { get; set; }

        private string _title = null;
        [Column ("title")]
        public string title { get; set; }

        private string _secondTitle = null;
        [Column ("secondtitle")]
        public string secondTitle { get; set; }

        private string _shortTitle = null;
        [Column ("shorttitle")]
        public string shortTitle { get; set; }

        private string _content = null;
        [Column ("content")]
        public string content { get; set; }

        private string _famille_ico = null;
        [Column ("famille_ico")]
        public string famille_ico { get; set; }
        
        private string _nom_ico = null;
        [Column ("nom_ico")]
        public string nom_ico { get; set; }

        /// <summary>
        /// Builds an icon file path from famille_ico and nom_ico. It returns null if either is
        /// empty or the file does not exist in the POI resource folder, so callers must handle
        /// null.
        /// </summary>
        public string GetIconPath()
        {
            // Side effect: an event POI with no family gets famille_ico set to EVENEMENT on the
            // object itself, which persists if the object is saved later.
            if (nom_ico != null && nom_ico == "evenement")
            {
                if (famille_ico == null || famille_ico.Length == 0)
                {
                    famille_ico = "EVENEMENT";
                }
            }
            if (famille_ico != null && famille_ico.Length > 0 &&
                nom_ico != null && nom_ico.Length > 0)
            {
                // Only the family is uppercased and normalised. nom_ico is appended unchanged. For
                // example, family "Fait divers" and name "vol" become FAIT DIVERS, then
                // FAITDIVERS, then FAITDIVERS_vol.png.
                string iconFileName = famille_ico.ToUpper();
                iconFileName = iconFileName.Replace("LOISIR/CULTURE", "LOISIRS");
                iconFileName = iconFileName.Replace("FAIT DIVERS", "FAITDIVERS");
                iconFileName = iconFileName.Replace("PRATIQUE AMIENS", "PRATIQUE");
                iconFileName += "_";
                iconFileName += nom_ico;
                iconFileName += ".png";
                string iconPath = System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.POI), iconFileName);
                // The path is returned only if the file exists on disk, so an unknown family or
                // name falls through to null.
                if (System.IO.File.Exists(iconPath))
                    return iconPath;
            }
            return null;
        }

        private int _note = -1;
        [Column ("note")]
        public int note { get; set; }

        private string _intro = null;
        [Column ("intro")]
        public string intro { get; set; }

        private string _date = null;
        [Column ("date")]
        public string date { get; set; }

        private string _audio = null;
        [Column ("audio")]
        public string audio { get; set; }

        private string _duree_audio = null;
        [Column ("duree_audio")]
        public string duree_audio { get; set; }

        public string _video = null;
        [Column ("video")]
        public string video { get; set; }


        /// <summary>
        /// The first read copies id into _id. While id is still negative, each read copies again.
        /// Once a non-negative value is captured, later direct writes to id are not seen here; only
        /// this setter updates both.
        /// </summary>
        [Ignore]
        public int cachedID
        {
            get
            {
                if (_id < 0)
                {
                    _id = id;
                }
                return _id;
            }
            set {
                id = value;
                _id = value;
            }
        }
        /// <summary>
        /// Same pattern for every cached string below. The first non-null column value is frozen,
        /// later direct writes to the column are ignored, and setting null through the setter
        /// clears the snapshot so the next read copies again.
        /// </summary>
        [Ignore]
        public string cachedTitle
        {
            get
            {
                if (_title == null)
                {
                    _title = title;
                }
                return _title;
            }
            set {
                title = value;
                _title = value;
            }
        }
        [Ignore]
        public string cachedSecondTitle
        {
            get
            {
                if (_secondTitle == null)
                {
                    _secondTitle = secondTitle;
                }
                return _secondTitle;
            }
            set {
                secondTitle = value;
                _secondTitle = value;
            }
        }
        [Ignore]
        public string cachedShortTitle
        {
            get
            {
                if (_shortTitle == null)
                {
                    _shortTitle = shortTitle;
                }
                return _shortTitle;
            }
            set {
                shortTitle = value;
                _shortTitle = value;
            }
        }
        [Ignore]
        public string cachedContent
        {
            get
            {
                if (_content == null)
                {
                    _content = content;
                }
                return _content;
            }
            set {
                content = value;
                _content = value;
            }
        }
        [Ignore]
        public string cachedFamille_ico
        {
            get
            {
                if (_famille_ico == null)
                {
                    _famille_ico = famille_ico;
                }
                return _famille_ico;
            }
            set {
                famille_ico = value;
                _famille_ico = value;
            }
        }
        [Ignore]
        public string cachedNom_ico
        {
            get
            {
                if (_nom_ico == null)
                {
                    _nom_ico = nom_ico;
                }
                return _nom_ico;
            }
            set {
                nom_ico = value;
                _nom_ico = value;
            }
        }
        /// <summary>
        /// Uses -1 as the empty marker, so a negative note is never frozen and is re-read each
        /// time, while 0 is captured like any other value.
        /// </summary>
        [Ignore]
        public int cachedNote
        {
            get
            {
                if (_note < 0)
                {
                    _note = note;
                }
                return _note;
            }
            set {
                note = value;
                _note = value;
            }
        }
        [Ignore]
        public string cachedIntro
        {
            get
            {
                if (_intro == null)
                {
                    _intro = intro;
                }
                return _intro;
            }
            set {
                intro = value;
                _intro = value;
            }
        }
        [Ignore]
        public string cachedDate
        {
            get
            {
                if (_date == null)
                {
                    _date = date;
                }
                return _date;
            }
            set {
                date = value;
                _date = value;
            }
        }
        [Ignore]
        public string cachedAudio
        {
            get
            {
                if (_audio == null)
                {
                    _audio = audio;
                }
                return _audio;
            }
            set {
                audio = value;
                _audio = value;
            }
        }
        [Ignore]
        public string cachedDuree_audio
        {
            get
            {
                if (_duree_audio == null)
                {
                    _duree_audio = duree_audio;
                }
                return _duree_audio;
            }
            set {
                duree_audio = value;
                _duree_audio = value;
            }
        }
        [Ignore]
        public string cachedVideo
        {
            get
            {
                if (_video == null)
                {
                    _video = video;
                }
                return _video;
            }
            set {
                video = value;
                _video = value;
            }
        }

        public int lastNoteUpdate = 0;

        /// <summary>
        /// Reads every cached property once to freeze the current column values. Call it after the
        /// columns are filled: the int snapshots would otherwise freeze the default 0 for id and
        /// note, while the strings would only stay empty until a later read.
        /// </summary>
        public void initCached()
        {
            string c;
            c = cachedContent;
            c = cachedDate;
            c = cachedDuree_audio;
            int i;
            i = cachedID;
            c = cachedIntro;
            c = cachedNom_ico;
            i = cachedNote;
            c = cachedFamille_ico;
            c = cachedSecondTitle;
            c = cachedShortTitle;
            c = cachedAudio;
            c = cachedTitle;
            c = cachedVideo;
            c = illustration_image_miniature_url;
        }

        /// <summary>
        /// Ignored by the table mapping, so it is never loaded from or saved to the Poi table.
        /// </summary>
        [Ignore]
        public float note_moy { get; set; }

        /// <summary>
        /// Governs baladesObj only and starts true so the first read loads. It is separate from
        /// Pack's flags.
        /// </summary>
        public bool needRefresh = true;

        public System.Collections.Generic.List<string> balades = new System.Collections.Generic.List<string>();

        private List<Balade> _baladesObj = null;
        /// <summary>
        /// Sort key derived from date. A 10-character DD/MM/YYYY string becomes YYYYMMDD, so
        /// ordinal string order matches calendar order. Any other length, including null, yields
        /// "0" and sorts first.
        /// </summary>
        [Ignore]
        public string sortdate {
            get {
                string res = "0";
                if (date != null && date.Length == 10) {
                    string[] dateSplitted = date.Split('/');
                    res = dateSplitted [2] + dateSplitted [1] + dateSplitted [0];
                }
                return res;
            }
        }

        /// <summary>
        /// Loads the balades containing this POI when missing or flagged, clearing the flag first
        /// so only one query runs per refresh.
        /// </summary>
        [XmlIgnoreAttribute]
        public List<Balade> baladesObj {
            get {
                if ((_baladesObj == null) || needRefresh)
                {
                    needRefresh = false;
                    _baladesObj = DatabaseManager.Instance.GetBaladesOfPOI (this);
                }
                return _baladesObj;
            }
        }

        /// <summary>
        /// Overrides the base property with a value derived from georeferencement_sy_rendre. The
        /// setter ignores its value, so assigning latitude has no effect.
        /// </summary>
        [Ignore]
        public override double latitude
        {
            get { return lat; }
            set { }
        }
        [Ignore]
        public override double longitude
        {
            get { return lon; }
            set { }
        }

        [Column ("georeferencement_numero")]
        public string georeferencement_numero { get; set; }
        [Column ("georeferencement_rue")]
        public string georeferencement_rue { get; set; }
        [Column ("georeferencement_cp")]
        public string georeferencement_cp { get; set; }
        [Column ("georeferencement_ville")]
        public string georeferencement_ville { get; set; }
        [Column ("georeferencement_departement2")]
        public string georeferencement_departement2 { get; set; }
        [Column ("georeferencement_sy_rendre")]
        public string georeferencement_sy_rendre { get; set; }

        /// <summary>
        /// Parses the text before the first comma of georeferencement_sy_rendre. For example,
        /// "12.5,-3.25" gives 12.5. Null or empty input gives 0.
        /// </summary>
        [XmlIgnoreAttribute]
        public double lat {
            get {
                string[] georeferencementSplitted = (georeferencement_sy_rendre ?? string.Empty).Split(',');
                double resLat = 0;
                if (georeferencementSplitted.Length > 0 &&
                    !String.IsNullOrEmpty(georeferencementSplitted [0]))
                {
                    string doubleValue = georeferencementSplitted [0];
                    // These styles allow only a leading sign and a decimal point, with '.' as the
                    // en-GB separator. Whitespace, thousands separators and exponents are
                    // rejected, so " 12.5" fails.
                    NumberStyles currentNum = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
                    // On failure TryParse leaves the result at 0 and the getter only logs to the
                    // console, so a bad value reads as 0 rather than throwing.
                    if (!double.TryParse (doubleValue, currentNum, culture, out resLat))
                        System.Console.WriteLine (
                            "Unable to convert '{0}'.", doubleValue);

                }
                return resLat;
            }
        }
        /// <summary>
        /// Same parsing as lat, applied to the second comma-separated part. For "12.5,-3.25" it
        /// gives -3.25, and for "12.5" alone it gives 0. With no trimming, "12.5, -3.25" also gives
        /// 0 because of the space.
        /// </summary>
        [XmlIgnoreAttribute]
        public double lon {
            get {
                string[] georeferencementSplitted = (georeferencement_sy_rendre ?? string.Empty).Split(',');
                double resLon = 0;
                if (georeferencementSplitted.Length > 1 &&
                    !String.IsNullOrEmpty(georeferencementSplitted [1]))
                {
                    string doubleValue = georeferencementSplitted [1];
                    NumberStyles currentNum = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
                    if (!double.TryParse (doubleValue, currentNum, culture, out resLon))
                        System.Console.WriteLine (
                            "Unable to convert '{0}'.", doubleValue);
                }
                return resLon;
            }
        }

        [Column ("illustration_avant_achat")]
        public string illustration_avant_achat_url { get; set; }

        private Illustration _illustration_avant_achat = null;
        [XmlIgnoreAttribute]
        public Illustration illustration_avant_achat {
            get {
                if (_illustration_avant_achat == null)
                {
                    _illustration_avant_achat = DatabaseManager.Instance.GetIllustration (illustration_avant_achat_url);
                }
                return _illustration_avant_achat;
            }
        }

        [Column ("illustration_image_principale")]
        public string illustration_image_principale_url { get; set; }

        private Illustration _illustration_image_principale = null;
        [XmlIgnoreAttribute]
        public Illustration illustration_image_principale {
            get {
                if (_illustration_image_principale == null)
                {
                    _illustration_image_principale = DatabaseManager.Instance.GetIllustration (illustration_image_principale_url);
                }
                return _illustration_image_principale;
            }
        }

        [Column ("illustration_image_miniature")]
        public string illustration_image_miniature_url { get; set; }

        /// <summary>
        /// Snapshot for the miniature URL, following the same null-means-uncaptured rule as the
        /// other cached properties.
        /// </summary>
        private string _illustration_image_miniature_url = null;
        [Ignore]
        public string cachedIllustration_image_miniature_url
        {
            get
            {
                if (_illustration_image_miniature_url == null)
                {
                    _illustration_image_miniature_url = illustration_image_miniature_url;
                }
                return _illustration_image_miniature_url;
            }
            set {
                illustration_image_miniature_url = value;
                _illustration_image_miniature_url = value;
            }
        }

        private Illustration _illustration_image_miniature = null;
        [XmlIgnoreAttribute]
        public Illustration illustration_image_miniature {
            get {
                if (_illustration_image_miniature == null)
                {
                    _illustration_image_miniature = DatabaseManager.Instance.GetIllustration (cachedIllustration_image_miniature_url);
                }
                return _illustration_image_miniature;
            }
        }

        [Column ("illustration_image_carrousel")]
        public string illustration_image_carrousel_url { get; set; }

        private Illustration _illustration_image_carrousel = null;
        [XmlIgnoreAttribute]
        public Illustration illustration_image_carrousel {
            get {
                if (_illustration_image_carrousel == null)
                {
                    _illustration_image_carrousel = DatabaseManager.Instance.GetIllustration (illustration_image_carrousel_url);
                }
                return _illustration_image_carrousel;
            }
        }

        /// <summary>
        /// URL strings whose count decides whether illustrationsObjects reloads.
        /// </summary>
        [XmlIgnoreAttribute]
        public System.Collections.Generic.List<string> illustrations = new System.Collections.Generic.List<string>();

        [XmlIgnoreAttribute]
        private List<Illustration> _illustrationsObjects = null;
        [XmlIgnoreAttribute]
        public List<Illustration> illustrationsObjects {
            get {
                if ((_illustrationsObjects == null) || (_illustrationsObjects.Count != illustrations.Count)) {
                    _illustrationsObjects = DatabaseManager.Instance.GetIllustrationsOfPOI (this);
                }
                return _illustrationsObjects;
            }
        }

        /// <summary>
        /// Only the id is stored. The diffusion_classification object is ignored by the mapping and
        /// nothing here fills it.
        /// </summary>
        [Column ("classification")]
        public int diffusion_classification_Id { get; set; }
        [Ignore]
        public POI_Classification diffusion_classification { get; set; }

        [Column ("informations_pratiques_internet")]
        public string informations_pratiques_internet { get; set; }
        [Column ("informations_pratiques_telephone")]
        public string informations_pratiques_telephone { get; set; }
        [Column ("informations_pratiques_email")]
        public string informations_pratiques_email { get; set; }
        [Column ("informations_pratiques_horaires")]
        public string informations_pratiques_horaires { get; set; }
        [Column ("informations_pratiques_tarif")]
        public string informations_pratiques_tarif { get; set; }
        [Column ("informations_pratiques_lien_application")]
        public string informations_pratiques_lien_application { get; set; }

        private Sponsor _sponsor = null;
        [Column ("sponsor_id")]
        public int? sponsor_id { get; set; }

        /// <summary>
        /// Same lazy rule as Pack.sponsor. It returns the cache or looks up by sponsor_id, gives
        /// null without a query when there is no id, and queries again while the lookup keeps
        /// returning null.
        /// </summary>
        [XmlIgnoreAttribute]
        [Ignore]
        public Sponsor Sponsor {
            get {
                if (_sponsor != null)
                    return _sponsor;
                if (_sponsor == null)
                {
                    if (sponsor_id.HasValue)
                    {
                        _sponsor = DatabaseManager.Instance.GetSponsor(sponsor_id.Value);
                        return _sponsor;
                    }
                }
                if (!sponsor_id.HasValue)
                    return null;
                return null;
            }
        }

        /// <summary>
        /// Queries DatabaseManager on every read. The field only records the last answer and is
        /// never used to skip the query.
        /// </summary>
        private bool? _isOneOfMyFavourite = null;
        public bool IsOneOfMyFavourite {
            get {
                _isOneOfMyFavourite = DatabaseManager.Instance.IsPOIOneOfMyFavourites (this);
                return _isOneOfMyFavourite.Value;
            }
        }
    }

    /// <summary>
    /// Table-mapped sponsor with a nullable id key. Its interstitial and miniature illustrations
    /// are looked up lazily by URL, and its gallery is built from URL strings.
    /// </summary>
    [System.Serializable]
    [Table ("Sponsor")]
    public class Sponsor : BDDObject
    {
        public const string IDENTIFIER = "SPONSOR";
        [PrimaryKey]
        [Column ("id")]
        public int? id { get; set; }

        [Column ("name")]
        public string name { get; set; }

        [Column ("description")]
        public string description { get; set; }

        [Column ("illustration_interstitiel_url")]
        public string illustration_interstitiel_url { get; set; }

        /// <summary>
        /// Looked up on first read. A null result is not remembered, so it is retried on each read.
        /// </summary>
        private Illustration _illustration_interstitiel = null;
        public Illustration illustration_interstitiel {
            get {
                if (_illustration_interstitiel == null)
                {
                    _illustration_interstitiel = DatabaseManager.Instance.GetIllustration (illustration_interstitiel_url);
                }
                return _illustration_interstitiel;
            }
        }

        [XmlIgnoreAttribute]
        public System.Collections.Generic.List<string> illustrations = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Starts as an empty list rather than null, so the getter's null check only matters if the
        /// field is cleared later.
        /// </summary>
        [XmlIgnoreAttribute]
        private List<Illustration> _illustrationsObjects = new List<Illustration>();
        [XmlIgnoreAttribute]
        public List<Illustration> illustrationsObjects
        {
            get
            {
                // Rebuilds when the count of URL strings changes, creating each Illustration
                // directly from its URL with no database lookup, unlike POI, which queries
                // DatabaseManager. Same-count edits to illustrations are not picked up.
                if ((_illustrationsObjects == null) || (_illustrationsObjects.Count != illustrations.Count))
                {
                    _illustrationsObjects = new List<Illustration>();
                    foreach (string illu in illustrations)
                    {
                        _illustrationsObjects.Add(new Illustration(illu));
                    }
                }
                return _illustrationsObjects;
            }
        }

        [Column ("illustration_image_miniature_url")]
        public string illustration_image_miniature_url
        {
            get;
            set;
        }

        /// <summary>
        /// Lazy lookup by illustration_image_miniature_url. As with the other illustration caches,
        /// a null result is queried again on the next read.
        /// </summary>
        private Illustration _illustration_image_miniature = null;
        public Illustration illustration_image_miniature
        {
            get
            {
                if (_illustration_image_miniature == null)
                {
                    _illustration_image_miniature = DatabaseManager.Instance.GetIllustration (illustration_image_miniature_url);
                }
                return _illustration_image_miniature;
            }
        }
    }
}
