// Stand-in for the Android host: what the device gives the app (package, storage, the app's files).
// Not an Android API; the device (stubs/Device) and tests set it before the app starts.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The package name of the running app.</summary>
		public static string PackageName = "solsalin.sebalader";

		/// <summary>The device's data folder: the app's private storage lives under it.</summary>
		public static string DataDir = Path.Combine(Path.GetTempPath(), "android-data");

		/// <summary>The app's project folder: its Assets/ and Resources/ are read from there.</summary>
		public static string AppDir;

		/// <summary>The app's generated Resource class (Resource.designer.cs).</summary>
		public static Type ResourceType;

		internal static Type Resource {
			get {
				if (ResourceType == null)
				{
					ResourceType = AppDomain.CurrentDomain.GetAssemblies()
						.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
						.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("String") != null);
				}
				return ResourceType;
			}
		}

		/// <summary>The resource class of a kind ("string", "layout", "id", "drawable", ...).</summary>
		internal static Type ResourceClass(string kind)
		{
			if (Resource == null)
				return null;
			return Resource.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, kind, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The value of a named resource constant, 0 when there is none.</summary>
		public static int ResourceId(string kind, string name)
		{
			FieldInfo f = ResourceClass(kind)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
			return f != null && f.FieldType == typeof(int) ? (int)f.GetValue(null) : 0;
		}

		/// <summary>The name of a resource id of that kind, null when there is none.</summary>
		public static string ResourceName(string kind, int id)
		{
			Type t = ResourceClass(kind);
			if (t == null)
				return null;
			return t.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.FieldType == typeof(int) && f.IsLiteral && (int)f.GetValue(null) == id)?.Name;
		}

		internal static string FilesDir {
			get {
				string path = Path.Combine(DataDir, "data", PackageName, "files");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
