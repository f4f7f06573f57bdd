// Stand-in for Java's java.util.Locale: the default locale follows the current culture.
using System.Globalization;

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		private readonly CultureInfo culture;

		private Locale(CultureInfo culture)
		{
			this.culture = culture;
		}

		public static Locale Default {
			get { return new Locale(CultureInfo.CurrentCulture); }
		}

		/// <summary>The language's name in its own language, as Android gives it ("français").</summary>
		public string DisplayLanguage {
			get { return CultureInfo.GetCultureInfo(culture.TwoLetterISOLanguageName).NativeName; }
		}
	}
}
