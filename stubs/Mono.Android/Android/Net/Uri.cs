// Stand-in for Android's android.net.Uri.
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private readonly string text;

		private Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		/// <summary>The path part: the text behind the scheme and authority, or the text itself.</summary>
		public string Path {
			get {
				int scheme = text.IndexOf("://");
				if (scheme < 0)
					return text.Split('?', '#')[0];
				int slash = text.IndexOf('/', scheme + 3);
				return slash < 0 ? string.Empty : text.Substring(slash).Split('?', '#')[0];
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
