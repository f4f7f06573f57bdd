// Stand-in for Android's TabHost/TabWidget and TabActivity: each tab holds an Intent; the tab's
// activity is created when the tab is first shown and its views go into the tab content.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TabWidget : LinearLayout
	{
		public TabWidget(Context context) : base(context) {}

		public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public bool StripEnabled { get; set; }

		internal TabHost Host;

		/// <summary>The device's "tap tabs N": selects tab N.</summary>
		public override bool PerformItemTap(int index)
		{
			if (Host == null || index < 0 || index >= Host.TabCount)
				return false;
			Host.CurrentTab = index;
			return true;
		}
	}

	public class TabHost : FrameLayout
	{
		private readonly List<TabSpec> tabs = new List<TabSpec>();
		private readonly Dictionary<TabSpec, Activity> activities = new Dictionary<TabSpec, Activity>();
		private int current = -1;

		public TabHost(Context context) : base(context) {}

		public TabHost(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public event EventHandler<TabChangeEventArgs> TabChanged;

		public TabWidget TabWidget {
			get {
				TabWidget widget = FindViewById<TabWidget>(Android.Resource.Id.Tabs);
				if (widget != null)
					widget.Host = this;
				return widget;
			}
		}

		internal int TabCount {
			get { return tabs.Count; }
		}

		internal Activity CurrentActivity {
			get { return current >= 0 && activities.ContainsKey(tabs[current]) ? activities[tabs[current]] : null; }
		}

		public TabSpec NewTabSpec(string tag)
		{
			return new TabSpec(tag);
		}

		public void AddTab(TabSpec spec)
		{
			tabs.Add(spec);
			// A spec without an indicator or content is accepted here; Android throws
			// IllegalArgumentException.
			View indicator = spec.Indicator;
			if (indicator == null)
				indicator = new TextView(Context) { Text = spec.Label };
			TabWidget.AddView(indicator);
			if (current < 0)
				CurrentTab = 0;
		}

		public int CurrentTab {
			get { return current; }
			set {
				if (value == current || value < 0 || value >= tabs.Count)
					return;
				Activity previous = CurrentActivity;
				if (previous != null && previous.resumed)
					previous.PerformPause();
				current = value;
				TabSpec spec = tabs[current];
				ViewGroup content = FindViewById<ViewGroup>(Android.Resource.Id.TabContent);
				content.RemoveAllViews();
				Activity activity;
				if (!activities.TryGetValue(spec, out activity))
				{
					activity = Android.App.Host.Create(spec.Content, (Activity)Context);
					activities[spec] = activity;
				}
				else
				{
					activity.PerformResume();
				}
				content.AddView(activity.content);
				for (int i = 0; i < TabWidget.ChildCount; i++)
					TabWidget.GetChildAt(i).Selected = i == current;
				if (TabChanged != null)
					TabChanged(this, new TabChangeEventArgs());
			}
		}

		internal IEnumerable<Activity> TabActivities {
			get { return activities.Values; }
		}

		/// <summary>
		/// Carries no tab id here, unlike Mono.Android's, which passes the new tab's tag.
		/// </summary>
		public class TabChangeEventArgs : EventArgs
		{
		}

		public class TabSpec : Java.Lang.Object
		{
			internal TabSpec(string tag)
			{
				Tag = tag;
			}

			public string Tag { get; }

			internal string Label;
			internal View Indicator;
			internal Intent Content;

			public TabSpec SetIndicator(View view)
			{
				Indicator = view;
				return this;
			}

			public TabSpec SetIndicator(string label, Drawable icon)
			{
				// The icon is ignored here.
				Label = label;
				return this;
			}

			public TabSpec SetIndicator(string label)
			{
				Label = label;
				return this;
			}

			public TabSpec SetContent(Intent intent)
			{
				Content = intent;
				return this;
			}
		}
	}
}

namespace Android.App
{
	using Android.Widget;

	public class TabActivity : Activity
	{
		public TabHost TabHost {
			get { return FindViewById<TabHost>(Android.Resource.Id.TabHost); }
		}

		/// <summary>The activity of the current tab.</summary>
		public Activity CurrentActivity {
			get { return TabHost != null ? TabHost.CurrentActivity : null; }
		}

		internal override void PerformResume()
		{
			base.PerformResume();
			if (CurrentActivity != null && !CurrentActivity.resumed)
				CurrentActivity.PerformResume();
		}

		internal override void PerformPause()
		{
			if (CurrentActivity != null && CurrentActivity.resumed)
				CurrentActivity.PerformPause();
			base.PerformPause();
		}

		internal override void PerformStop()
		{
			foreach (Activity child in TabHost.TabActivities)
				child.PerformStop();
			base.PerformStop();
		}

		internal override void PerformDestroy()
		{
			foreach (Activity child in TabHost.TabActivities)
				child.PerformDestroy();
			base.PerformDestroy();
		}
	}
}
