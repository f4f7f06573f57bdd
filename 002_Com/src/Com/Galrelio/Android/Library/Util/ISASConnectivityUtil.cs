/*
 * Binds a Java connectivity utility interface whose single method takes an Android Context and
 * returns the boolean from the Java isConnected.
 */
using Android.Content;
using Android.Runtime;

namespace Com.Galrelio.Android.Library.Util {
	[Register ("com/galrelio/android/library/util/SASConnectivityUtil", "", "Com.Galrelio.Android.Library.Util.ISASConnectivityUtilInvoker")]
	public interface ISASConnectivityUtil : IJavaObject {
		[Register ("isConnected", "(Landroid/content/Context;)Z", "GetIsConnected_Landroid_content_Context_Handler:Com.Galrelio.Android.Library.Util.ISASConnectivityUtilInvoker, GalreLio")]
		bool IsConnected (global::Android.Content.Context p0);

	}
}
