/*
 * Registers no Java package mappings with the type manager. Lookup resolves a Java type name to a
 * managed Type, returning null when unmapped.
 */
using System;
using Java.Interop;


namespace Java.Interop {

	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[0], new Converter<string, Type>[0]);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null) return null;
			return Type.GetType (managedType);
		}
	}
}
