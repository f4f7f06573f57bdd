// Stand-in for the ad SDK's com.galrelio.android.library.ui.SASAdView (the base view of its ads) and its
// nested AdResponseHandler interface: the types that the GalreLio binding names. Members come as callers need them.
using System;
using Android.Runtime;

namespace Com.Galrelio.Android.Library.UI
{
	[Register ("com/galrelio/android/library/ui/SASAdView", DoNotGenerateAcw = true)]
	public class SASAdView : global::Android.Views.View
	{
		[Register ("com/galrelio/android/library/ui/SASAdView$AdResponseHandler")]
		public interface IAdResponseHandler : IJavaObject
		{
		}

		protected SASAdView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
