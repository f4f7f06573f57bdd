/*
 * Binds a Java mediation adapter interface. Callers can check whether its SDK is available and
 * request an ad by passing an ad view, a string-to-string map and a handler object. They then take
 * the resulting view from AdView and release the adapter with Destroy.
 */
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Com.Galrelio.Android.Library.UI;

namespace Com.Galrelio.Android.Library.Mediation {
	[Register ("com/galrelio/android/library/mediation/SASMediationSDKAdapter", "", "Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterInvoker")]
	public interface ISASMediationSDKAdapter : IJavaObject {
		View AdView {
			[Register ("getAdView", "()Landroid/view/View;", "GetGetAdViewHandler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterInvoker, GalreLio")]
			get;
		}

		bool IsSDKAvailable {
			[Register ("isSDKAvailable", "()Z", "GetIsSDKAvailableHandler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterInvoker, GalreLio")]
			get;
		}

		[Register ("destroy", "()V", "GetDestroyHandler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterInvoker, GalreLio")]
		void Destroy ();

		/// <summary>
		/// The Java signature takes a java.util.HashMap, which the binding exposes as an
		/// IDictionary of strings. The handler is the nested AdRequestHandler type bound in its own
		/// interface.
		/// </summary>
		[Register ("requestAd", "(Lcom/galrelio/android/library/ui/SASAdView;Ljava/util/HashMap;Lcom/galrelio/android/library/mediation/SASMediationSDKAdapter$AdRequestHandler;)V", "GetRequestAd_Lcom_galrelio_android_library_ui_SASAdView_Ljava_util_HashMap_Lcom_galrelio_android_library_mediation_SASMediationSDKAdapter_AdRequestHandler_Handler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterInvoker, GalreLio")]
		void RequestAd (Com.Galrelio.Android.Library.UI.SASAdView p0, IDictionary<string, string> p1, Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterAdRequestHandler p2);

	}
}
