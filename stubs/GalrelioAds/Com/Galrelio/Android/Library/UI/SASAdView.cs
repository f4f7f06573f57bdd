// Stand-in for the ad SDK's com.galrelio.android.library.ui.SASAdView (the base view of its ads) and its
// nested AdResponseHandler interface: the types that the GalreLio binding names, and what the app calls.
// No ad service is rebuilt: a load serves no ad. It is reported through Android.App.Host.Report
// ("ad: load failed (site S page P format F)") and the handler's AdLoadingFailed runs on the UI thread.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Com.Galrelio.Android.Library.Model;

namespace Com.Galrelio.Android.Library.UI
{
	[Register ("com/galrelio/android/library/ui/SASAdView", DoNotGenerateAcw = true)]
	public class SASAdView : global::Android.Views.View
	{
		[Register ("com/galrelio/android/library/ui/SASAdView$AdResponseHandler")]
		public interface IAdResponseHandler : IJavaObject
		{
			void AdLoadingCompleted (SASAdElement element);

			void AdLoadingFailed (Java.Lang.Exception exception);
		}

		private string lastLoad;

		protected SASAdView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		protected SASAdView (Context context) : base (context) { }

		/// <summary>The SDK's log switch: the stand-in has nothing more to log.</summary>
		public static void EnableLogging () { }

		/// <summary>Milliseconds an ad load may take (the SDK's default is 10000).</summary>
		public static int DefaultAdLoadingTimeout { get; set; } = 10000;

		/// <summary>The view shown while an ad loads.</summary>
		public global::Android.Views.View LoaderView { get; set; }

		public void LoadAd (int siteId, string pageId, int formatId, bool master, string target, IAdResponseHandler handler)
		{
			string load = "site " + siteId + " page " + pageId + " format " + formatId;
			lastLoad = load;
			global::Android.App.Host.Report ("ad: load failed (" + load + ")");
			new Handler (Looper.MainLooper).Post (() => {
				if (handler != null)
					handler.AdLoadingFailed (new Java.Lang.Exception ("No ad to serve (" + load + ")"));
			});
		}

		public override string DescribeForScreen ()
		{
			return lastLoad == null ? null : "ad view: no ad (" + lastLoad + ")";
		}
	}

	/// <summary>Stand-in for the SDK's default loader view (a rotating image shown while an ad loads).</summary>
	public class SASRotatingImageLoader : global::Android.Views.View
	{
		public SASRotatingImageLoader (Context context) : base (context) { }
	}
}
