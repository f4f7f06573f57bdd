// Stand-in for Android's android.webkit.WebView: it keeps the address it is given.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : View
	{
		public WebView(Context context) : base(context) {}

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public string Url { get; private set; }

		public void LoadUrl(string url)
		{
			Url = url;
		}
	}
}
