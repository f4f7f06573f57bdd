// Stand-in for the ad SDK's com.galrelio.android.library SASBannerView and SASInterstitialView: ad views
// that, like every SASAdView of the stand-in, serve no ad (see UI/SASAdView.cs).
using Android.Content;
using Com.Galrelio.Android.Library.UI;

namespace Com.Galrelio.Android.Library
{
	public class SASBannerView : SASAdView
	{
		public SASBannerView (Context context) : base (context) { }
	}

	public class SASInterstitialView : SASAdView
	{
		public SASInterstitialView (Context context) : base (context) { }
	}
}
