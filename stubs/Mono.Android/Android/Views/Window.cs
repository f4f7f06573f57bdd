// Stand-in for Android's window and the view enums and event types the app uses.
using System;
using Android.Content;

namespace Android.Views
{
	public enum WindowFeatures { NoTitle = 1 }

	[Flags]
	public enum SoftInput { StateHidden = 2, AdjustPan = 32, AdjustResize = 16 }

	public enum FocusSearchDirection { Up = 33, Down = 130 }

	[Flags]
	public enum GravityFlags { Center = 17, Top = 48, Bottom = 80, Left = 3, Right = 5 }

	public enum Keycode { Back = 4, Menu = 82 }

	/// <summary>Drawables drawn over a view.</summary>
	public class ViewOverlay : Java.Lang.Object
	{
		public void Clear() {}
	}

	public class KeyEvent : Java.Lang.Object
	{
	}

	public class Window : Java.Lang.Object
	{
		private readonly Context context;

		internal Window(Context context)
		{
			this.context = context;
		}

		public int BackgroundResource { get; private set; }

		public void SetBackgroundDrawableResource(int resId)
		{
			BackgroundResource = resId;
		}

		public void SetSoftInputMode(SoftInput mode) {}
	}
}
