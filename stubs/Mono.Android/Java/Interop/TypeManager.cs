// Stand-in for Mono.Android's Java.Interop.TypeManager: the tables that map Java types to managed types,
// which the bindings' __TypeRegistrations fill.
using System;
using System.Collections.Generic;

namespace Java.Interop
{
	public static class TypeManager
	{
		// Java package name ("com/example/pkg") with the lookups registered for it.
		static readonly Dictionary<string, List<Converter<string, Type>>> packages = new Dictionary<string, List<Converter<string, Type>>> ();

		public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
		{
			if (packages == null)
				throw new ArgumentNullException ("packages");
			if (lookups == null)
				throw new ArgumentNullException ("lookups");
			if (packages.Length != lookups.Length)
				throw new ArgumentException ("There must be one lookup per package.", "lookups");
			lock (TypeManager.packages) {
				for (int i = 0; i < packages.Length; i++) {
					List<Converter<string, Type>> list;
					if (!TypeManager.packages.TryGetValue (packages [i], out list))
						TypeManager.packages.Add (packages [i], list = new List<Converter<string, Type>> ());
					list.Add (lookups [i]);
				}
			}
		}

		// mappings holds "java/type:Managed.Type, Assembly" entries, sorted by Java type (ordinal); the
		// managed type name of javaType, or null when it is not there.
		public static string LookupTypeMapping (string[] mappings, string javaType)
		{
			int low = 0, high = mappings.Length - 1;
			while (low <= high) {
				int middle = low + (high - low) / 2;
				string entry = mappings [middle];
				int colon = entry.IndexOf (':');
				int c = string.CompareOrdinal (entry.Substring (0, colon), javaType);
				if (c == 0)
					return entry.Substring (colon + 1);
				if (c < 0)
					low = middle + 1;
				else
					high = middle - 1;
			}
			return null;
		}

		// The managed type that the lookups of the class's package give for a Java class name.
		internal static Type GetJavaToManagedType (string javaClass)
		{
			int slash = javaClass.LastIndexOf ('/');
			string package = slash < 0 ? "" : javaClass.Substring (0, slash);
			List<Converter<string, Type>> list;
			lock (packages) {
				if (!packages.TryGetValue (package, out list))
					return null;
				list = new List<Converter<string, Type>> (list);
			}
			foreach (Converter<string, Type> lookup in list) {
				Type type = lookup (javaClass);
				if (type != null)
					return type;
			}
			return null;
		}
	}
}
