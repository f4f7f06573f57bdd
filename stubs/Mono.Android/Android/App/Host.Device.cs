// Stand-in for the Android system's part in a running app: the activity stack, what the screen
// shows beside the activities (dialogs, toasts, intents sent to other apps, alarms) and the system
// services. The device (stubs/Device) drives it and prints it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The activity stack, the top last.</summary>
		public static readonly List<Activity> Activities = new List<Activity>();

		/// <summary>The dialogs and popups open now, the top last.</summary>
		public static readonly List<object> OpenWindows = new List<object>();

		/// <summary>The toasts shown since the screen was last printed.</summary>
		public static readonly List<string> Toasts = new List<string>();

		/// <summary>The last Intent sent to another app (browser, dialler, share, maps).</summary>
		public static Intent LastExternalIntent;

		/// <summary>What the stand-ins report beside the screen (alarms, analytics hits, ads).</summary>
		public static Action<string> Report = message => Console.WriteLine(message);

		public static Activity TopActivity {
			get { return Activities.LastOrDefault(); }
		}

		/// <summary>The open dialogs and popups of the top activity (and of its tabs), the top last.</summary>
		public static List<object> VisibleWindows {
			get {
				Activity top = TopActivity;
				return OpenWindows.Where(w => {
					Activity owner = (w is Dialog ? ((Dialog)w).Context : ((Android.Widget.PopupWindow)w).ContentView.Context) as Activity;
					return owner != null && top != null && (owner == top || owner.Parent == top);
				}).ToList();
			}
		}

		/// <summary>Starts the launcher activity: the app's start.</summary>
		public static Activity Launch(Type activityType)
		{
			Start(null, new Intent() { ComponentType = activityType });
			return TopActivity;
		}

		internal static void StartActivity(Activity from, Intent intent)
		{
			if (intent.ComponentType == null)
			{
				LastExternalIntent = intent;
				return;
			}
			new Handler(Looper.MainLooper).Post(() => Start(from, intent));
		}

		internal static Activity Create(Intent intent, Activity parent)
		{
			Activity activity = (Activity)System.Activator.CreateInstance(intent.ComponentType);
			activity.Intent = intent;
			activity.Parent = parent;
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			return activity;
		}

		private static void Start(Activity from, Intent intent)
		{
			Activity top = TopActivity;
			if (top != null)
				top.PerformPause();
			Activity started = Create(intent, null);
			Activities.Add(started);
			if (top != null)
			{
				if (IsNoHistory(top))
				{
					Activities.Remove(top);
					top.PerformStop();
					top.PerformDestroy();
				}
				else
				{
					top.PerformStop();
				}
			}
		}

		private static bool IsNoHistory(Activity activity)
		{
			var attribute = (ActivityAttribute)System.Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityAttribute));
			return attribute != null && attribute.NoHistory;
		}

		internal static void Finish(Activity activity)
		{
			new Handler(Looper.MainLooper).Post(() => {
				if (!Activities.Contains(activity))
					return;
				bool wasTop = activity == TopActivity;
				if (wasTop)
					activity.PerformPause();
				Activities.Remove(activity);
				if (wasTop && TopActivity != null)
				{
					TopActivity.PerformStart();
					TopActivity.PerformResume();
				}
				activity.PerformStop();
				activity.PerformDestroy();
			});
		}

		/// <summary>The back key: the open dialog takes it first, then the top activity.</summary>
		public static void Back()
		{
			object window = VisibleWindows.LastOrDefault();
			if (window != null)
			{
				if (window is Dialog)
					((Dialog)window).Cancel();
				else
					((Android.Widget.PopupWindow)window).Dismiss();
				return;
			}
			Activity top = TopActivity;
			if (top == null)
				return;
			TabActivity tabs = top as TabActivity;
			if (tabs != null && tabs.CurrentActivity != null)
				tabs.CurrentActivity.OnBackPressed();
			else
				top.OnBackPressed();
		}

		/// <summary>Stops the app: every activity ends, the top first.</summary>
		public static void Quit()
		{
			for (int i = Activities.Count - 1; i >= 0; i--)
			{
				Activity activity = Activities[i];
				if (i == Activities.Count - 1)
					activity.PerformPause();
				activity.PerformStop();
				activity.PerformDestroy();
			}
			Activities.Clear();
		}

		private static Android.Locations.LocationManager locationManager;
		private static AlarmManager alarmManager;

		internal static object SystemService(Context context, string name)
		{
			switch (name)
			{
			case Context.LocationService:
				return locationManager ?? (locationManager = new Android.Locations.LocationManager());
			case Context.AlarmService:
				return alarmManager ?? (alarmManager = new AlarmManager());
			case Context.ConnectivityService:
				return new Android.Net.ConnectivityManager();
			default:
				return null;
			}
		}

		/// <summary>The location manager of the device: the device console gives its fixes.</summary>
		public static Android.Locations.LocationManager LocationManager {
			get { return (Android.Locations.LocationManager)SystemService(null, Context.LocationService); }
		}
	}
}
