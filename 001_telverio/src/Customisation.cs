using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace telverio
{
    /// <summary>
    /// Static holder for the bundled settings. Initialize must run first: every accessor except
    /// Config reads the dictionary directly and throws NullReferenceException while it is still
    /// null.
    /// </summary>
    class Customisation
    {
        public const string CUSTO_RESOURCE_PACKAGE_FOLDER_KEY = "resourcepack";
        public const string CUSTO_FORCE_UPDATE_PACKAGE_KEY = "forceUpdateResourcePackage";
        /// <summary>
        /// The name is built from the package name with dots turned into underscores, so "a.b"
        /// gives "customisation_a_b.xml". It needs Main.mainActivity to be set already.
        /// </summary>
        public static string CUSTO_FILE_PATH {
            get {
                string packageName = Main.mainActivity.PackageName;
                // create relative file path wih activity package name
                string custo_file_path = "customisation_" + packageName.ToLower().Replace(".", "_") + ".xml";
                // if device language is not french and package is the french app, use the english version
                if (!Java.Util.Locale.Default.DisplayLanguage.Equals("français") && packageName.Equals("dalmetro.sebalader"))
                {
                    // Only the package named in the check switches to the "_en" file, and only
                    // when the display language is not exactly "français".
                    custo_file_path = "customisation_" + packageName.ToLower().Replace(".", "_") + "_en" + ".xml";
                }
                return custo_file_path;
            }
        }
        private static System.Xml.Linq.XDocument custoXML;
        public static System.Xml.Linq.XDocument CustoXml
        {
            get
            {
                return custoXML;
            }
        }

        private static Dictionary<string, string> config;
        /// <summary>
        /// Returns an empty string for a missing key, and also before Initialize has loaded a
        /// document.
        /// </summary>
        public static string Config(string keyConfig)
        {
            if (custoXML == null)
            {
                return string.Empty;
            }
            if (config == null)
            {
                config = new Dictionary<string, string>();
            }
            if (config.ContainsKey(keyConfig))
            {
                return config[keyConfig];
            }
            return string.Empty;
        }

        /// <summary>
        /// The order matters: copy, wait, load, store, parse. ParseConfigXML reads CustoXml, so
        /// custoXML has to be assigned before it runs.
        /// </summary>
        public static void Initialize()
        {
            // The wait loop has no timeout. It blocks the calling thread in 100 ms steps until the
            // file exists.
            string configpath = CopyLocalConfigToDevice();
            // waiting for the copy of the file
            while (!System.IO.File.Exists(configpath))
            {
                // if not yet exists : delay
                System.Threading.Thread.Sleep(100);
            }
            // loading customisations
            System.Xml.Linq.XDocument tmpXml = System.Xml.Linq.XDocument.Load(configpath);
            if (tmpXml == null) throw new Exception("Error Loading Config File. Are you sure the file is still on device ?");
            custoXML = tmpXml;
            ParseConfigXML();
        }

        /// <summary>
        /// The bundled asset is copied again on every call, so the device copy always matches the
        /// asset shipped with the app.
        /// </summary>
        private static string CopyLocalConfigToDevice()
        {
            string configOutputPath = System.IO.Path.Combine(ResourceManager.GetRootPath(), CUSTO_FILE_PATH);
            // OpenOrCreate does not truncate. Deleting first keeps a longer older file from
            // leaving stale bytes after the new content.
            if (System.IO.File.Exists(configOutputPath)) System.IO.File.Delete(configOutputPath);
            if (!System.IO.File.Exists(configOutputPath))
            {
                using (var stream = Main.mainActivity.Assets.Open(CUSTO_FILE_PATH))
                {
                    // FileShare.None makes other opens fail until the stream is closed.
                    var of = new System.IO.FileStream(configOutputPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                    stream.CopyTo(of);
                    stream.Close(); stream.Dispose();
                    // Closing flushes the data before XDocument.Load reads the file.
                    of.Close();
                }
            }
            return configOutputPath;
        }

        /// <summary>
        /// Parses the config XML to dico.
        /// </summary>
        private static void ParseConfigXML()
        {
            // Each child of the root becomes one entry. A DictionaryEntry is keyed by its "key"
            // attribute and skipped if that attribute is absent. Any other element is keyed by its
            // name. The value is the element's full text content. A repeated key makes Add throw
            // ArgumentException.
            System.Xml.Linq.XElement root = CustoXml.Root;
            config = new Dictionary<string, string>();
            foreach (System.Xml.Linq.XElement configItem in root.Elements())
            {
                if (configItem.Name.LocalName.Equals("DictionaryEntry"))
                {
                    System.Xml.Linq.XAttribute keyAttr = configItem.Attribute("key");
                    if (keyAttr != null)
                    {
                        string key = keyAttr.Value;
                        string value = configItem.Value;
                        config.Add(key, value);
                    }
                }
                else
                {
                    // Name.ToString() includes the namespace, as "{ns}Name", so a namespaced
                    // element is not found by its plain name.
                    config.Add(configItem.Name.ToString(), configItem.Value);
                }
            }
        }

        public static string ItemFicheTitleColorHexa()
        {
            if (!config.ContainsKey("ItemFicheTitleColor"))
            {
                return string.Empty;
            }
            return config["ItemFicheTitleColor"];
        }

        /// <summary>
        /// When the key is missing, the fallback is "#000000".
        /// </summary>
        public static string TapBarColorHexa()
        {
            if (!config.ContainsKey("TapBarColor"))
            {
                return "#000000";
            }
            return config["TapBarColor"];
        }

        public static string TapBarColorOverHexa()
        {
            if (!config.ContainsKey("TapBarColorOver"))
            {
                return "#000000";
            }
            return config["TapBarColorOver"];
        }

        public static string NavBarTintColorHexa()
        {
            if (!config.ContainsKey("NavBarTintColor"))
            {
                return "#000000";
            }
            return config["NavBarTintColor"];
        }

        public static string GoogleAnalyticsKey()
        {
            if (!config.ContainsKey("GA_KEY"))
            {
                return string.Empty;
            }
            return config["GA_KEY"];
        }

        public static string iOSShareBaladeMessage()
        {
            if (!config.ContainsKey("Share_Balade_iOS"))
            {
                return string.Empty;
            }
            return config["Share_Balade_iOS"];
        }

        public static string iOSSharePoiMessage()
        {
            if (!config.ContainsKey("Share_POI_iOS"))
            {
                return string.Empty;
            }
            return config["Share_POI_iOS"];
        }

        public static System.Drawing.Color TapBarColor()
        {
            string hex = TapBarColorHexa();
            // The hex text becomes an int and FromArgb takes alpha from the top byte. "#FF112233"
            // gives opaque 0x112233, and a six-digit value such as "#000000" has no alpha digits,
            // so it is made opaque. Non-hex text throws FormatException, and more than eight
            // digits throws OverflowException.
            int myColor = int.Parse(hex.Replace("#", string.Empty), System.Globalization.NumberStyles.HexNumber);
            if (hex.Replace("#", string.Empty).Length <= 6) myColor |= unchecked((int)0xFF000000);
            return System.Drawing.Color.FromArgb(myColor);
        }

        public static System.Drawing.Color TapBarColorOver()
        {
            string hex = TapBarColorOverHexa();
            int myColor = int.Parse(hex.Replace("#", string.Empty), System.Globalization.NumberStyles.HexNumber);
            if (hex.Replace("#", string.Empty).Length <= 6) myColor |= unchecked((int)0xFF000000);
            return System.Drawing.Color.FromArgb(myColor);
        }

        /// <summary>
        /// Utilisation de SAS pour gérer les bannières et interstitielles
        /// </summary>
        /// <returns></returns>
        public static bool UsingSmartAdServer()
        {
            // Only the exact, case-sensitive text "true" enables it.
            if (!config.ContainsKey("UsingSmartAdServer"))
            {
                return false;
            }
            return config["UsingSmartAdServer"] == "true";
        }

        /// <summary>
        /// Retourne la valeur convertie en Int pour la clé
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int CustoKeyAsInt(string key)
        {
            // A missing key gives 0. Text that is present but not numeric throws FormatException.
            if (!config.ContainsKey(key))
            {
                return 0;
            }
            return int.Parse(config[key]);
        }

        /// <summary>
        /// Retourne la valeur pour la clé
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string CustoKeyAsString(string key)
        {
            if (!config.ContainsKey(key))
            {
                return string.Empty;
            }
            return config[key];
        }

        /// <summary>
        /// Id du site Android
        /// </summary>
        /// <returns></returns>
        public static int SASSiteId()
        {
            if (!config.ContainsKey("SAS_Android_SiteId"))
            {
                return 0;
            }
            return int.Parse(config["SAS_Android_SiteId"]);
        }

        /// <summary>
        /// Page sur laquelle s'affiche la bannière correspondant à l'affichage d'une balade
        /// </summary>
        /// <returns></returns>
        public static string SASFichePageId()
        {
            if (!config.ContainsKey("SAS_Android_FichePageId"))
            {
                return string.Empty;
            }
            return config["SAS_Android_FichePageId"];
        }

        /// <summary>
        /// Page sur laquelle s'affiche la bannière correspondant à la page d'accueil
        /// </summary>
        /// <returns></returns>
        public static string SASHomePageId()
        {
            if (!config.ContainsKey("SAS_Android_HomePageId"))
            {
                return string.Empty;
            }
            return config["SAS_Android_HomePageId"];
        }

        /// <summary>
        /// Page sur laquelle s'affiche la bannière correspondant à l'affichage d'un parcours
        /// </summary>
        /// <returns></returns>
        public static string SASPackPageId()
        {
            if (!config.ContainsKey("SAS_Android_PackPageId"))
            {
                return string.Empty;
            }
            return config["SAS_Android_PackPageId"];
        }

        /// <summary>
        /// ID de la bannière à afficher
        /// </summary>
        /// <returns></returns>
        public static int SASBannerId()
        {
            if (!config.ContainsKey("SAS_BannerId"))
            {
                return 0;
            }
            return int.Parse(config["SAS_BannerId"]);
        }

        /// <summary>
        /// ID de l'interstitielle à afficher
        /// </summary>
        /// <returns></returns>
        public static int SASInterstitialId()
        {
            if (!config.ContainsKey("SAS_InterstitialId"))
            {
                return 0;
            }
            return int.Parse(config["SAS_InterstitialId"]);
        }

        /// <summary>
        /// ID du video pour les pubs vidéos en runtime
        /// optionnel
        /// </summary>
        /// <returns></returns>
        public static int SASVideoLayerId()
        {
            if (!config.ContainsKey("SAS_VideoLayerId_Android"))
            {
                return 0;
            }
            return int.Parse(config["SAS_VideoLayerId_Android"]);
        }

        /// <summary>
        /// On utilise la régie GOOGLE DFP pour faire la bannière et l'interstitielle
        /// </summary>
        /// <returns></returns>
        public static bool UsingGoogleDFP()
        {
            if (!config.ContainsKey("UsingGoogleDFP"))
            {
                return false;
            }
            return config["UsingGoogleDFP"] == "true";
        }

        /// <summary>
        /// ID de la bannière à afficher sur la page du parcours concernée
        /// </summary>
        /// <param name="balade"></param>
        /// <returns></returns>
        public static string DFPBannerFichePageId(string balade = null)
        {
            string key = "DFP_Android_BannerFichePageId";
            return Customisation.DFPKey(key, balade, Customisation.BaladeKey);
        }

        /// <summary>
        /// ID du pop in
        /// </summary>
        /// <param name="balade"></param>
        /// <returns></returns>
        public static string DFPInterstitielFichePageId(string balade = null)
        {
            string key = "DFP_Android_InterstitielFichePageId";
            return Customisation.DFPKey(key, balade, Customisation.BaladeKey);
        }

        /// <summary>
        /// ID de la bannière à afficher sur la page d'acceuil
        /// </summary>
        /// <returns></returns>
        public static string DFPBannerHomePageId()
        {
            string key = "DFP_Android_BannerHomePageId";
            return Customisation.DFPKey(key, null, null);
        }

        /// <summary>
        /// ID du pop in
        /// </summary>
        /// <returns></returns>
        public static string DFPInterstitielHomePageId()
        {
            string key = "DFP_Android_InterstitielHomePageId";
            return Customisation.DFPKey(key, null, null);
        }

        /// <summary>
        /// ID de la bannière à afficher sur la page du parcours concernée
        /// </summary>
        /// <param name="pack"></param>
        /// <returns></returns>
        public static string DFPBannerPackPageId(string pack = null)
        {
            string key = "DFP_Android_BannerPackPageId";
            return Customisation.DFPKey(key, pack, Customisation.PackKey);
        }

        /// <summary>
        /// ID du pop in
        /// </summary>
        /// <param name="pack"></param>
        /// <returns></returns>
        public static string DFPInterstitielPackPageId(string pack = null)
        {
            string key = "DFP_Android_InterstitielPackPageId";
            return Customisation.DFPKey(key, pack, Customisation.PackKey);
        }

        /// <summary>
        /// A null val returns the template unchanged, placeholder included. Otherwise the
        /// placeholder is replaced by the cleaned name. For example, "/123/##BALADE##" with "Le
        /// Vieux-Port" gives "/123/levieuxport".
        /// </summary>
        public static string DFPKey(string key, string val, string replaceKey)
        {
            if (!config.ContainsKey(key))
            {
                return string.Empty;
            }
            if (val == null)
            {
                return config[key];
            }
            return config[key].Replace(replaceKey, CleanString(val));
        }

        /// <summary>
        /// These are placeholders expected inside the DFP templates in the settings file.
        /// </summary>
        public static string PackKey = "##PACK##";

        public static string BaladeKey = "##BALADE##";

        /// <summary>
        /// This strips accents, lowercases, then drops every character outside a–z, including
        /// digits, spaces and hyphens. "Église Saint-Jean 2" gives "eglisesaintjean". Null input
        /// throws at ToLower.
        /// </summary>
        public static string CleanString(string name)
        {
            var nonLetters = new System.Text.RegularExpressions.Regex("[^a-zA-Z]");
            string cleaned = Customisation.RemoveDiacritics(name);
            cleaned = cleaned.ToLower();
            cleaned = nonLetters.Replace(cleaned, string.Empty);
            return cleaned;
        }

        public static string RemoveDiacritics(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return text;
            // FormD splits "é" into "e" plus a combining accent. Removing NonSpacingMark
            // characters drops the accent, and FormC recomposes what is left.
            text = text.Normalize(System.Text.NormalizationForm.FormD);
            var chars = text.Where(c => System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark).ToArray();
            return new string(chars).Normalize(System.Text.NormalizationForm.FormC);
        }
    }
}
