// Stand-in for Mono.Android's conversions between .NET values and Java.Lang.Object: a value is
// wrapped in an object that keeps it.
namespace Java.Lang
{
	public partial class Object
	{
		private object value;

		internal static Object FromValue(object v)
		{
			// Mono.Android builds a Java.Lang.Integer, String and so on; here the value is wrapped
			// in a plain Object with no Java handle.
			return v == null ? null : v as Object ?? new Object() { value = v };
		}

		public static implicit operator Object(int v) { return FromValue(v); }

		public static implicit operator Object(float v) { return FromValue(v); }

		public static implicit operator Object(double v) { return FromValue(v); }

		public static implicit operator Object(bool v) { return FromValue(v); }

		public static implicit operator Object(string v) { return FromValue(v); }

		public static explicit operator int(Object o) { return System.Convert.ToInt32(o.value); }

		public static explicit operator float(Object o) { return System.Convert.ToSingle(o.value); }

		public static explicit operator double(Object o) { return System.Convert.ToDouble(o.value); }

		public static explicit operator bool(Object o) { return System.Convert.ToBoolean(o.value); }

		public static explicit operator string(Object o) { return o == null ? null : System.Convert.ToString(o.value); }

		public override string ToString()
		{
			return value != null ? System.Convert.ToString(value) : base.ToString();
		}
	}
}
