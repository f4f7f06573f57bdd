// Stand-in for Android's android.content.Intent: an intent for one of the app's activities names
// its class; one for another app keeps its action, data, type and extras to be shown.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags { ClearTop = 67108864, NewTask = 268435456, NewDocument = 524288, ClearWhenTaskReset = 524288, NoHistory = 1073741824 }

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

		public Intent() {}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			ComponentType = type;
		}

		public Intent(Context packageContext, Java.Lang.Class type)
		{
			ComponentType = type.Type;
		}

		/// <summary>The app's activity class this intent starts, null for another app.</summary>
		public Type ComponentType { get; internal set; }

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public string Type { get; private set; }

		public string ClassName { get; private set; }

		public ActivityFlags Flags { get; private set; }

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		/// <summary>
		/// Data is kept here, whereas Android's SetType clears any data set before it, and its
		/// SetData likewise clears the type.
		/// </summary>
		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		/// <summary>
		/// This only records a string, and ComponentType stays null, so the intent is not sent to
		/// that class as Android would send it.
		/// </summary>
		public Intent SetClassName(string packageName, string className)
		{
			ClassName = packageName + "/" + className;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			extras[name] = value;
			return this;
		}

		public Intent PutExtra(string name, Intent value)
		{
			extras[name] = value;
			return this;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
		}

		public override string ToString()
		{
			var parts = new List<string>();
			if (ComponentType != null)
				parts.Add("cmp=" + ComponentType.Name);
			if (Action != null)
				parts.Add("act=" + Action);
			if (Data != null)
				parts.Add("dat=" + Data);
			if (Type != null)
				parts.Add("typ=" + Type);
			if (ClassName != null)
				parts.Add("cls=" + ClassName);
			foreach (var e in extras)
				parts.Add(e.Key + "=" + (e.Value is Intent ? "{ " + e.Value + " }" : e.Value));
			return "Intent { " + string.Join(" ", parts) + " }";
		}
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message) {}
	}

	/// <summary>The names of the system services that the app asks its Context for.</summary>
	public abstract partial class Context
	{
		public const string LocationService = "location";
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
	}
}

namespace Android.Views
{
	/// <summary>Stand-in for Android's android.view.ContextThemeWrapper (Android.Views in Xamarin).</summary>
	public abstract class ContextThemeWrapper : Android.Content.Context
	{
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4 }

	[Flags]
	public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, Keyboard = 16, ScreenSize = 1024, Locale = 4 }
}
