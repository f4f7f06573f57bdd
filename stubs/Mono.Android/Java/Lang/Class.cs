// Stand-in for Java's java.lang.Class and java.lang.System as the app uses them.
using System;

namespace Java.Lang
{
	public partial class Object
	{
		public Class Class {
			get { return new Class(GetType()); }
		}
	}

	public sealed class Class : Object
	{
		internal Class(Type type)
		{
			Type = type;
		}

		internal Type Type { get; }

		public string Name {
			get { return Type.FullName; }
		}
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
