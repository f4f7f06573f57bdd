// Stand-in for Android's android.text.Html: the HTML's text, line breaks kept.
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
	public interface ISpanned
	{
	}

	public class SpannedString : Java.Lang.Object, ISpanned
	{
		private readonly string text;

		internal SpannedString(string text)
		{
			this.text = text;
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Html
	{
		public static ISpanned FromHtml(string source)
		{
			// Markup is stripped to plain text, unlike Android, which keeps styling spans.
			string text = Regex.Replace(source ?? string.Empty, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", string.Empty);
			return new SpannedString(WebUtility.HtmlDecode(text).Trim());
		}
	}
}
