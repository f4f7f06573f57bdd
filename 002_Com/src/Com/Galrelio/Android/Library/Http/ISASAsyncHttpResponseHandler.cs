/*
 * Binds a Java callback interface for asynchronous HTTP results so managed code can implement or
 * call it: failure delivers a Java exception, success delivers a string.
 */
using System;
using Android.Runtime;
using Java.Lang;

namespace Com.Galrelio.Android.Library.Http {
	[Register ("com/galrelio/android/library/http/SASAsyncHttpResponseHandler", "", "Com.Galrelio.Android.Library.Http.ISASAsyncHttpResponseHandlerInvoker")]
	public interface ISASAsyncHttpResponseHandler : IJavaObject {
		/// <summary>
		/// The JNI signature (Ljava/lang/Exception;)V means one exception argument and no return
		/// value.
		/// </summary>
		[Register ("onFail", "(Ljava/lang/Exception;)V", "GetOnFail_Ljava_lang_Exception_Handler:Com.Galrelio.Android.Library.Http.ISASAsyncHttpResponseHandlerInvoker, GalreLio")]
		void OnFail (Java.Lang.Exception p0);

		[Register ("onSuccess", "(Ljava/lang/String;)V", "GetOnSuccess_Ljava_lang_String_Handler:Com.Galrelio.Android.Library.Http.ISASAsyncHttpResponseHandlerInvoker, GalreLio")]
		void OnSuccess (string p0);

	}
}
