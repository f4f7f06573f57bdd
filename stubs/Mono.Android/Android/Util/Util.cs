// Stand-in for Android's android.util: Log, DisplayMetrics, IAttributeSet.
using System;
using System.Collections.Generic;

namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			Console.WriteLine("D/" + tag + ": " + msg);
			// Always 0 here, unlike Android, which returns the number of bytes written.
			return 0;
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels = 1080;
		public int HeightPixels = 1920;
		public float Density = 3f;
	}

	public interface IAttributeSet
	{
		string GetAttributeValue(string namespaceURI, string name);
	}

	/// <summary>The attributes of one layout element, by local name.</summary>
	public class AttributeSet : Java.Lang.Object, IAttributeSet
	{
		private readonly Dictionary<string, string> values;

		public AttributeSet(Dictionary<string, string> values)
		{
			this.values = values;
		}

		public string GetAttributeValue(string namespaceURI, string name)
		{
			string v;
			return values.TryGetValue(name, out v) ? v : null;
		}
	}
}
