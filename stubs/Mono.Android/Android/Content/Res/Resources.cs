// Stand-in for Android's android.content.res: Resources, AssetManager, Configuration, TypedArray.
// Strings come from the app's Resources/values/*.xml, ids from its Resource class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		private static Dictionary<string, string> strings;

		public Resources(AssetManager assets, DisplayMetrics metrics, Configuration config)
		{
			DisplayMetrics = metrics;
			Configuration = config;
		}

		public DisplayMetrics DisplayMetrics { get; }

		public Configuration Configuration { get; }

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			// defPackage is ignored here and name must be the bare constant name; Android also
			// accepts a full "package:type/name".
			return Android.App.Host.ResourceId(defType, name);
		}

		public string GetString(int id)
		{
			string name = Android.App.Host.ResourceName("string", id);
			if (name == null || !Strings.ContainsKey(name))
				throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
			return Strings[name];
		}

		/// <summary>Resolves "@string/name" to its text; other text is returned as it is.</summary>
		public static string ResolveText(string text)
		{
			if (text != null && text.StartsWith("@string/") && Strings.ContainsKey(text.Substring(8)))
				return Strings[text.Substring(8)];
			return text;
		}

		private static Dictionary<string, string> Strings {
			get {
				if (strings == null)
				{
					strings = new Dictionary<string, string>();
					// Only the plain values folder is read here, so qualified folders such as
					// values-fr are never used, whereas Android picks them by the configuration's
					// locale.
					string folder = Path.Combine(Android.App.Host.AppDir ?? ".", "Resources", "values");
					if (Directory.Exists(folder))
					{
						foreach (string file in Directory.GetFiles(folder, "*.xml"))
						{
							foreach (XElement s in XDocument.Load(file).Root.Elements("string"))
								strings[(string)s.Attribute("name")] = s.Value;
						}
					}
				}
				return strings;
			}
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) {}
		}
	}

	public class Configuration : Java.Lang.Object
	{
	}

	public class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager();

		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(Android.App.Host.AppDir ?? ".", "Assets", fileName));
		}
	}

	/// <summary>
	/// The attributes of a styleable read from a layout element: index i of the styleable is the
	/// attribute named after the part of its Resource.Styleable constant behind the styleable's name.
	/// </summary>
	public class TypedArray : Java.Lang.Object
	{
		private readonly IAttributeSet set;
		private readonly int[] attrs;

		internal TypedArray(IAttributeSet set, int[] attrs)
		{
			this.set = set;
			this.attrs = attrs;
		}

		private string Value(int index)
		{
			if (set == null)
				return null;
			Type styleable = Android.App.Host.ResourceClass("styleable");
			string styleName = styleable?.GetFields().FirstOrDefault(f => f.FieldType == typeof(int[]) && f.GetValue(null) == attrs)?.Name;
			if (styleName == null)
				return null;
			var field = styleable.GetFields().FirstOrDefault(f => f.IsLiteral && f.Name.StartsWith(styleName + "_") && (int)f.GetValue(null) == index);
			return field == null ? null : set.GetAttributeValue(null, field.Name.Substring(styleName.Length + 1));
		}

		public string GetString(int index)
		{
			return Resources.ResolveText(Value(index));
		}

		public bool GetBoolean(int index, bool defValue)
		{
			string v = Value(index);
			return v == null ? defValue : v == "true";
		}

		public void Recycle()
		{
		}
	}
}
