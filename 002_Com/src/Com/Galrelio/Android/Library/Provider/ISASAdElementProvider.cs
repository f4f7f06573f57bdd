/*
 * Binds a Java provider interface with one method, LoadAd, which takes three ints, two strings, a
 * boolean, an ad view response handler and a JSON object, and returns nothing.
 */
using System;
using Android.Runtime;
using Org.Json;
using Com.Galrelio.Android.Library.UI;

namespace Com.Galrelio.Android.Library.Provider {
	[Register ("com/galrelio/android/library/provider/SASAdElementProvider", "", "Com.Galrelio.Android.Library.Provider.ISASAdElementProviderInvoker")]
	public interface ISASAdElementProvider : IJavaObject {
		/// <summary>
		/// Managed parameter order matches the JNI signature exactly (int, String, int, String,
		/// boolean, handler, int, JSONObject), which the binding relies on for marshalling.
		/// </summary>
		[Register ("loadAd", "(ILjava/lang/String;ILjava/lang/String;ZLcom/galrelio/android/library/ui/SASAdView$AdResponseHandler;ILorg/json/JSONObject;)V", "GetLoadAd_ILjava_lang_String_ILjava_lang_String_ZLcom_galrelio_android_library_ui_SASAdView_AdResponseHandler_ILorg_json_JSONObject_Handler:Com.Galrelio.Android.Library.Provider.ISASAdElementProviderInvoker, GalreLio")]
		void LoadAd (int p0, string p1, int p2, string p3, bool p4, Com.Galrelio.Android.Library.UI.SASAdView.IAdResponseHandler p5, int p6, Org.Json.JSONObject p7);

	}
}
