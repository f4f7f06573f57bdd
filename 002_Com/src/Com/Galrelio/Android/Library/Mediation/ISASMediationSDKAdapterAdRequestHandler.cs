/*
 * Binds the Java nested AdRequestHandler callback that RequestAd on the mediation adapter
 * receives: failure with a string argument, success, and clicks.
 */
using System;
using Android.Runtime;

namespace Com.Galrelio.Android.Library.Mediation {
	[Register ("com/galrelio/android/library/mediation/SASMediationSDKAdapter$AdRequestHandler", "", "Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterAdRequestHandlerInvoker")]
	public interface ISASMediationSDKAdapterAdRequestHandler : IJavaObject {
		[Register ("adRequestFailed", "(Ljava/lang/String;)V", "GetAdRequestFailed_Ljava_lang_String_Handler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterAdRequestHandlerInvoker, GalreLio")]
		void AdRequestFailed (string p0);

		/// <summary>
		/// Unlike the other two callbacks, the Java signature ()Z returns a boolean to the caller,
		/// so implementations must supply a value.
		/// </summary>
		[Register ("adRequestSucceeded", "()Z", "GetAdRequestSucceededHandler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterAdRequestHandlerInvoker, GalreLio")]
		bool AdRequestSucceeded ();

		[Register ("adWasClicked", "()V", "GetAdWasClickedHandler:Com.Galrelio.Android.Library.Mediation.ISASMediationSDKAdapterAdRequestHandlerInvoker, GalreLio")]
		void AdWasClicked ();

	}
}
