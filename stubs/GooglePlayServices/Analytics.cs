// Stand-in for Google Play Services' com.google.android.gms.analytics (binding namespace
// Android.Gms.Analytics): GoogleAnalytics, Tracker and HitBuilders. No hit leaves the device: each
// one sent is reported through Android.App.Host.Report ("analytics: screen NAME",
// "analytics: event CATEGORY/ACTION/LABEL").
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Gms.Analytics
{
	public sealed class GoogleAnalytics : Java.Lang.Object
	{
		private static GoogleAnalytics instance;

		private GoogleAnalytics() {}

		/// <summary>
		/// The context is ignored here; the library's GetInstance sets up its singleton from the
		/// application's context.
		/// </summary>
		public static GoogleAnalytics GetInstance(Context context)
		{
			return instance ?? (instance = new GoogleAnalytics());
		}

		public Tracker NewTracker(string trackingId)
		{
			return new Tracker(trackingId);
		}

		/// <summary>Automatic activity tracking is off: nothing is sent.</summary>
		public void ReportActivityStart(Activity activity) {}

		public void ReportActivityStop(Activity activity) {}
	}

	public sealed class Tracker : Java.Lang.Object
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		internal Tracker(string trackingId)
		{
			values["&tid"] = trackingId;
		}

		public void SetScreenName(string screenName)
		{
			values["&cd"] = screenName;
		}

		/// <summary>Sends the hit: the tracker's values, overridden by the hit's own.</summary>
		public void Send(IDictionary<string, string> hit)
		{
			var all = new Dictionary<string, string>(values);
			foreach (KeyValuePair<string, string> pair in hit)
				all[pair.Key] = pair.Value;
			string type = Get(all, "&t");
			if (type == "screenview")
				Host.Report("analytics: screen " + Get(all, "&cd"));
			else if (type == "event")
				Host.Report("analytics: event " + Get(all, "&ec") + "/" + Get(all, "&ea") + "/" + Get(all, "&el"));
			else
				Host.Report("analytics: " + type);
		}

		private static string Get(Dictionary<string, string> values, string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : "";
		}
	}

	public class HitBuilders : Java.Lang.Object
	{
		public class ScreenViewBuilder : Java.Lang.Object
		{
			public IDictionary<string, string> Build()
			{
				return new Dictionary<string, string> { { "&t", "screenview" } };
			}
		}

		public class EventBuilder : Java.Lang.Object
		{
			private readonly Dictionary<string, string> values = new Dictionary<string, string> { { "&t", "event" } };

			public EventBuilder SetCategory(string category)
			{
				values["&ec"] = category;
				return this;
			}

			public EventBuilder SetAction(string action)
			{
				values["&ea"] = action;
				return this;
			}

			public EventBuilder SetLabel(string label)
			{
				values["&el"] = label;
				return this;
			}

			public IDictionary<string, string> Build()
			{
				return new Dictionary<string, string>(values);
			}
		}
	}
}
