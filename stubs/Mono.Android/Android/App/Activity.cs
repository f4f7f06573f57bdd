// Stand-in for Android's android.app.Activity.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context, IWindowManager
	{
		private LayoutInflater layoutInflater;

		public LayoutInflater LayoutInflater {
			get {
				if (layoutInflater == null)
					layoutInflater = new LayoutInflater(this);
				return layoutInflater;
			}
		}

		public IWindowManager WindowManager {
			get { return this; }
		}

		Display IWindowManager.DefaultDisplay {
			get { return new Display(); }
		}

		/// <summary>Runs the action now on the UI thread, else posts it to the UI thread.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action();
			else
				new Handler(Looper.MainLooper).Post(action);
		}
	}
}
