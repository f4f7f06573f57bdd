// Stand-in for Android's PopupWindow: a shown popup is recorded as open (Host.OpenWindows) with its
// view, so the screen shows it and its views can be tapped.
using Android.Views;

namespace Android.Widget
{
	public class PopupWindow : Java.Lang.Object
	{
		public PopupWindow(View contentView, int width, int height)
		{
			ContentView = contentView;
		}

		public View ContentView { get; }

		public bool IsShowing { get; private set; }

		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Android.App.Host.OpenWindows.Add(this);
		}

		public void Dismiss()
		{
			IsShowing = false;
			Android.App.Host.OpenWindows.Remove(this);
		}
	}
}
