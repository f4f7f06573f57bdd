// Stand-in for the device's screen and touch: prints what the app shows (the top activity's views,
// the open dialog or popup, toasts, the last Intent sent to another app) and carries out the
// device's commands on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Device
{
	/// <summary>
	/// Acts on the screen by id names and item indexes, not by touch coordinates as a device would.
	/// Run dispatches each command. Print walks the top activity's content view and then each
	/// visible window. Find chooses the roots that a touch can reach, and then Tap, Type or the
	/// dialog command acts on the view it finds.
	/// </summary>
	public class Screen
	{
		public void Run(string command, string[] args, string line)
		{
			switch (command)
			{
			case "screen":
				Console.Write(Print());
				break;
			case "tap":
				Tap(args);
				break;
			case "text":
			case "submit":
				Type(command == "submit", args);
				break;
			case "dialog":
				PressDialogButton(line.Substring(line.IndexOf(' ') + 1).Trim());
				break;
			case "back":
				Host.Back();
				break;
			case "gps":
				Host.LocationManager.Deliver(double.Parse(args[0], CultureInfo.InvariantCulture), double.Parse(args[1], CultureInfo.InvariantCulture));
				break;
			case "network":
				Host.NetworkUp = args.Length > 0 && args[0] == "on";
				break;
			case "quit":
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
			}
		}

		// Printing

		public string Print()
		{
			var sb = new StringBuilder();
			Activity top = Host.TopActivity;
			sb.AppendLine("== " + (top == null ? "(no activity)" : top.GetType().Name));
			if (top != null)
			{
				if (top is TabActivity && ((TabActivity)top).CurrentActivity != null)
					sb.AppendLine("   tab activity: " + ((TabActivity)top).CurrentActivity.GetType().Name);
				PrintView(sb, top.FindViewById(Android.Resource.Id.Content), 1);
			}
			foreach (object window in Host.VisibleWindows)
			{
				Dialog dialog = window as Dialog;
				if (dialog != null)
				{
					sb.AppendLine("== dialog" + (dialog.Title != null ? " \"" + dialog.Title + "\"" : string.Empty));
					if (dialog.Message != null)
						sb.AppendLine("   message \"" + dialog.Message + "\"");
					if (dialog.ContentView != null)
						PrintView(sb, dialog.ContentView, 1);
					if (dialog.ButtonLabels.Count > 0)
						sb.AppendLine("   buttons: " + string.Join(" | ", dialog.ButtonLabels.Select(b => "[" + b + "]")));
				}
				else
				{
					sb.AppendLine("== popup");
					PrintView(sb, ((PopupWindow)window).ContentView, 1);
				}
			}
			foreach (string toast in Host.Toasts)
				sb.AppendLine("== toast \"" + toast + "\"");
			// Toasts are cleared once printed, so each one shows in a single screen print, unlike
			// Android, where a toast stays up for its set duration.
			Host.Toasts.Clear();
			if (Host.LastExternalIntent != null)
				sb.AppendLine("== intent to another app: " + Host.LastExternalIntent);
			return sb.ToString();
		}

		private static string IdName(View view)
		{
			if (view.Id == 0)
				return "-";
			string name = Host.ResourceName("id", view.Id);
			if (name != null)
				return name;
			var field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == view.Id);
			return field != null ? "android:" + field.Name.ToLower() : view.Id.ToString();
		}

		private static void PrintView(StringBuilder sb, View view, int depth)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return;
			string indent = new string(' ', depth * 2);
			var line = new StringBuilder(indent + IdName(view) + " " + view.GetType().Name);
			TextView text = view as TextView;
			if (text != null && !string.IsNullOrEmpty(text.Text))
				line.Append(" \"" + text.Text.Replace("\n", "\\n") + "\"");
			SearchView search = view as SearchView;
			if (search != null)
				line.Append(" query \"" + search.Query + "\"");
			ICheckable checkable = view as ICheckable;
			if (checkable != null && checkable.Checked)
				line.Append(" [checked]");
			if (view.Selected)
				line.Append(" [selected]");
			if (!view.Enabled)
				line.Append(" [disabled]");
			Android.Webkit.WebView web = view as Android.Webkit.WebView;
			if (web != null)
				line.Append(" url " + web.Url);
			sb.AppendLine(line.ToString());
			string described = view.DescribeForScreen();
			if (described != null)
			{
				foreach (string l in described.Split('\n'))
					sb.AppendLine(indent + "  " + l);
			}
			AdapterView list = view as AdapterView;
			if (list != null && list.Adapter != null)
			{
				for (int i = 0; i < list.Adapter.Count; i++)
				{
					sb.AppendLine(indent + "  [" + i + "]");
					PrintView(sb, list.Adapter.GetView(i, null, list), depth + 2);
				}
			}
			ViewGroup group = view as ViewGroup;
			if (group != null)
			{
				for (int i = 0; i < group.ChildCount; i++)
					PrintView(sb, group.GetChildAt(i), depth + 1);
			}
		}

		// Touch

		/// <summary>The visible view with that id name: in the open dialog only, as a dialog takes the touches; else in the open popup first, then in the activity.</summary>
		private static View Find(string idName)
		{
			var roots = new List<View>();
			object window = Host.VisibleWindows.LastOrDefault();
			if (window is Dialog)
				roots.Add(((Dialog)window).ContentView);
			else if (window is PopupWindow)
				roots.Add(((PopupWindow)window).ContentView);
			if (Host.TopActivity != null && !(window is Dialog))
				roots.Add(Host.TopActivity.FindViewById(Android.Resource.Id.Content));
			foreach (View root in roots)
			{
				View found = FindVisible(root, idName);
				if (found != null)
					return found;
			}
			return null;
		}

		private static View FindVisible(View view, string idName)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return null;
			// Only visible views match, unlike Android's findViewById, which also returns hidden
			// views. The search goes depth first and stops at the first match.
			if (IdName(view) == idName || IdName(view) == "android:" + idName)
				return view;
			ViewGroup group = view as ViewGroup;
			if (group == null)
				return null;
			for (int i = 0; i < group.ChildCount; i++)
			{
				View found = FindVisible(group.GetChildAt(i), idName);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Tap(string[] args)
		{
			View view = Find(args[0]);
			if (view == null)
			{
				Console.WriteLine("no visible view " + args[0]);
				return;
			}
			if (!view.Enabled)
			{
				Console.WriteLine(args[0] + " is disabled");
				return;
			}
			if (args.Length > 1)
			{
				int n = int.Parse(args[1]);
				// A plain group (a grid of boxes) takes the tap on its child N.
				ViewGroup group = view as ViewGroup;
				if (!view.PerformItemTap(n) && !TapItemInside(view, n) && !(group != null && !(view is AdapterView) && group.GetChildAt(n) != null && group.GetChildAt(n).PerformClick()))
					Console.WriteLine("no item " + args[1] + " in " + args[0]);
			}
			else
			{
				// As on Android, a view that takes no click leaves it to its parents.
				View target = view;
				while (target != null && !target.PerformClick())
					target = target.Parent;
				if (target == null)
					Console.WriteLine(args[0] + " does nothing on a tap");
			}
		}

		/// <summary>Item N of the first visible view inside that has one (a map in its frame).</summary>
		private static bool TapItemInside(View view, int index)
		{
			ViewGroup group = view as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++)
			{
				View child = group.GetChildAt(i);
				if (child.Visibility == ViewStates.Visible && (child.PerformItemTap(index) || TapItemInside(child, index)))
					return true;
			}
			return false;
		}

		private static void Type(bool submit, string[] args)
		{
			View view = Find(args[0]);
			string text = args.Length > 1 ? args[1] : string.Empty;
			if (view is SearchView)
				((SearchView)view).SetQuery(text, submit);
			else if (view is EditText && !submit)
				((EditText)view).Text = text;
			else
				Console.WriteLine("no visible " + (submit ? "search field " : "text field ") + args[0]);
		}

		private static void PressDialogButton(string button)
		{
			object window = Host.VisibleWindows.LastOrDefault();
			if (window is Dialog)
			{
				if (!((Dialog)window).PressButton(button))
					Console.WriteLine("no button " + button);
			}
			else if (window is PopupWindow)
			{
				View found = FindByText(((PopupWindow)window).ContentView, button);
				if (found == null)
					Console.WriteLine("no button " + button);
				else
					found.PerformClick();
			}
			else
			{
				Console.WriteLine("no dialog");
			}
		}

		private static View FindByText(View view, string text)
		{
			if (view is TextView && ((TextView)view).Text == text)
				return view;
			ViewGroup group = view as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++)
			{
				View found = FindByText(group.GetChildAt(i), text);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
