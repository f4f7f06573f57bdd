// Stand-in for Android's android.view.View: the constructor with which bindings of View subclasses wrap
// a Java object that already exists.
using System;
using Android.Runtime;

namespace Android.Views
{
	public partial class View
	{
		protected View (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
