// Stand-in for Android's window, its view overlay and the view enums the app uses.
using System;
using Android.Content;

namespace Android.Views
{
	public enum WindowFeatures { NoTitle = 1 }

	[Flags]
	public enum GravityFlags { Center = 17, Top = 48, Bottom = 80, Left = 3, Right = 5 }

	/// <summary>Drawables drawn over a view.</summary>
	public class ViewOverlay : Java.Lang.Object
	{
		public void Clear() {}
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

	}
}
