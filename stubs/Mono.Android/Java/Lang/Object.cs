// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java peer. A peer that stands for a Java
// object of the JNI stand-in (Android.Runtime.JNIEnv) holds a global reference to it as its Handle and is
// found again from any reference to that object (GetObject).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Object", DoNotGenerateAcw = true)]
	public partial class Object : IJavaObject
	{
		// Live peers by the Java object they stand for.
		static readonly Dictionary<object, WeakReference<Object>> peers = new Dictionary<object, WeakReference<Object>> (ReferenceEqualityComparer.Instance);
		static IntPtr java_class_handle;

		public IntPtr Handle { get; private set; }

		public Object () { }

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				SetHandle (handle, transfer);
		}

		protected virtual IntPtr ThresholdClass {
			get { return JNIEnv.FindClass ("java/lang/Object", ref java_class_handle); }
		}

		protected virtual Type ThresholdType {
			get { return typeof (Object); }
		}

		// Keeps a global reference of its own to the Java object (freeing the one given when transfer hands
		// it over) and registers this peer for it, unless DoNotRegister. A handle that the JNI stand-in does
		// not know (a value of another stand-in) is kept as it is.
		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			if (value == IntPtr.Zero || !JNIEnv.IsReference (value)) {
				Handle = value;
				return;
			}
			IntPtr global = value;
			if ((transfer & JniHandleOwnership.TransferGlobalRef) == 0) {
				global = JNIEnv.NewGlobalRef (value);
				JNIEnv.DeleteRef (value, transfer);
			}
			Handle = global;
			if ((transfer & JniHandleOwnership.DoNotRegister) == 0) {
				lock (peers)
					peers [JNIEnv.Target (global)] = new WeakReference<Object> (this);
			}
		}

		// The peer of the Java object that handle refers to: the live one, else a new T (or the managed type
		// of the object's class, when that is a T) made through its (IntPtr, JniHandleOwnership) constructor.
		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero)
				return null;
			Object peer = null;
			WeakReference<Object> weak;
			lock (peers) {
				if (peers.TryGetValue (JNIEnv.Target (handle), out weak))
					weak.TryGetTarget (out peer);
			}
			if (peer != null) {
				JNIEnv.DeleteRef (handle, transfer);
				return (T) (object) peer;
			}
			Type type = JNIEnv.ManagedTypeOf (handle);
			if (type == null || !typeof (T).IsAssignableFrom (type))
				type = typeof (T);
			return (T) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { handle, transfer }, null);
		}

		public void Dispose ()
		{
			Dispose (true);
			IntPtr handle = Handle;
			if (handle != IntPtr.Zero && JNIEnv.IsReference (handle)) {
				lock (peers) {
					object target = JNIEnv.Target (handle);
					WeakReference<Object> weak;
					Object peer;
					if (peers.TryGetValue (target, out weak) && weak.TryGetTarget (out peer) && peer == this)
						peers.Remove (target);
				}
				JNIEnv.DeleteGlobalRef (handle);
			}
			Handle = IntPtr.Zero;
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing) { }
	}
}
