// Stand-in for Android's android.app.Activity: the lifecycle runs in Android's order, the content
// view is built from the app's layouts, StartActivity/Finish/back keep the activity stack of the
// device (Host.Activities).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Activity : ContextThemeWrapper, IWindowManager
	{
		private LayoutInflater layoutInflater;
		private FragmentManager fragmentManager;
		internal FrameLayout content;
		internal bool resumed;
		internal bool destroyed;

		public Activity()
		{
			content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
			Window = new Window(this);
		}

		public Intent Intent { get; set; }

		/// <summary>The activity that hosts this one (a tab's activity in a TabActivity), else null.</summary>
		public Activity Parent { get; internal set; }

		public Window Window { get; }

		public bool IsFinishing { get; private set; }

		/// <summary>Whether the activity's window has the focus: it is on top and no dialog or popup is open.</summary>
		public bool HasWindowFocus {
			get {
				Activity top = Host.TopActivity;
				return Host.VisibleWindows.Count == 0 && (top == this || (Parent != null && top == Parent));
			}
		}

		public ScreenOrientation RequestedOrientation { get; set; }

		public virtual string Title { get; set; }

		public LayoutInflater LayoutInflater {
			get {
				if (layoutInflater == null)
					layoutInflater = new LayoutInflater(this);
				return layoutInflater;
			}
		}

		public FragmentManager FragmentManager {
			get {
				if (fragmentManager == null)
					fragmentManager = new FragmentManager(this);
				return fragmentManager;
			}
		}

		public IWindowManager WindowManager {
			get { return this; }
		}

		Display IWindowManager.DefaultDisplay {
			get { return new Display(); }
		}

		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			return true;
		}

		public void SetContentView(int layoutResID)
		{
			content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, content, true);
		}

		public void SetContentView(View view)
		{
			content.RemoveAllViews();
			content.AddView(view);
		}

		public View FindViewById(int id)
		{
			return content.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return content.FindViewById(id) as T;
		}

		public virtual View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
		{
			return null;
		}

		protected virtual void OnCreate(Bundle savedInstanceState) {}

		protected virtual void OnStart() {}

		protected virtual void OnResume() {}

		protected virtual void OnPause() {}

		protected virtual void OnStop() {}

		protected virtual void OnDestroy() {}

		/// <summary>Back: pops the fragment back stack, else finishes the activity.</summary>
		public virtual void OnBackPressed()
		{
			if (!FragmentManager.PopBackStackImmediate())
				Finish();
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public void StartActivity(Intent intent)
		{
			Host.StartActivity(this, intent);
		}

		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			if (Parent != null)
			{
				Parent.Finish();
				return;
			}
			Host.Finish(this);
		}

		/// <summary>Runs the action now on the UI thread, else posts it to the UI thread.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action();
			else
				new Handler(Looper.MainLooper).Post(action);
		}

		// The lifecycle as the host drives it.

		internal virtual void PerformCreate(Bundle state)
		{
			OnCreate(state);
			FragmentManager.Execute();
		}

		internal virtual void PerformStart()
		{
			OnStart();
			FragmentManager.Dispatch(f => f.PerformStart());
		}

		internal virtual void PerformResume()
		{
			resumed = true;
			OnResume();
			FragmentManager.Dispatch(f => f.PerformResume());
		}

		internal virtual void PerformPause()
		{
			resumed = false;
			FragmentManager.Dispatch(f => f.PerformPause());
			OnPause();
		}

		internal virtual void PerformStop()
		{
			FragmentManager.Dispatch(f => f.PerformStop());
			OnStop();
		}

		internal virtual void PerformDestroy()
		{
			destroyed = true;
			FragmentManager.Dispatch(f => f.PerformDestroy());
			OnDestroy();
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}
}
