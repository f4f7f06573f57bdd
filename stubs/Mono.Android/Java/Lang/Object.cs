// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java peer.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		public IntPtr Handle { get; private set; }

		public Object () { }

		public Object (IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer) { Handle = value; }

		public void Dispose () { Dispose (true); GC.SuppressFinalize (this); }

		protected virtual void Dispose (bool disposing) { }
	}
}
