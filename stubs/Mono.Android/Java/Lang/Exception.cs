// Stand-in for Mono.Android's Java.Lang.Exception: a Java exception seen from .NET. Those of the JNI
// stand-in carry the Java class in their message ("java.lang.NoSuchFieldError: name").
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Exception", DoNotGenerateAcw = true)]
	public class Exception : System.Exception, IJavaObject
	{
		public Exception () { }

		public Exception (string message) : base (message) { }

		// No Java object stands behind the exceptions of the stand-in.
		public IntPtr Handle {
			get { return IntPtr.Zero; }
		}

		public void Dispose () { }
	}
}

namespace Java.Lang
{
	public class IllegalStateException : Exception
	{
		public IllegalStateException(string message) : base(message) {}
	}
}
