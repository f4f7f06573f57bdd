// Stand-in for Mono.Android's Android.Runtime: the JNI bridge types that bindings use.
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, DoNotRegister = 16, TransferGlobalRef = 2 }

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Enum, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	// One argument of a JNI call: a Java primitive, or a JNI reference (IntPtr) to a Java object.
	public struct JValue
	{
		internal readonly object Value;

		public JValue (IntPtr l) { Value = l; }
		public JValue (bool z) { Value = z; }
		public JValue (int i) { Value = i; }
		public JValue (long j) { Value = j; }
		public JValue (double d) { Value = d; }
	}

	public static class JNINativeWrapper
	{
		// Mono.Android wraps the delegate so that a managed exception reaches Java as a Java exception.
		// Here Java is the stand-in in JNIEnv, which calls the delegate directly, so it is returned as it is.
		public static Delegate CreateDelegate (Delegate dlg)
		{
			if (dlg == null)
				throw new ArgumentNullException ("dlg");
			return dlg;
		}
	}
}
