// Stand-in for Android's android.view.LayoutInflater: builds views from the app's
// Resources/layout/<name>.xml. An element names a widget (TextView, ...) or a view class by its
// full name, built with its (Context, IAttributeSet) constructor; android:id, android:text and
// android:visibility are applied; children go into their group.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		private readonly Context context;

		public LayoutInflater(Context context)
		{
			this.context = context;
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			string name = Android.App.Host.ResourceName("layout", resource);
			// An unknown id throws InvalidOperationException here; Android throws
			// Resources.NotFoundException.
			if (name == null)
				throw new InvalidOperationException("Layout resource ID #0x" + resource.ToString("x") + " is unknown");
			// Reads the layout's XML source from disk, where Android reads the compiled binary
			// resource.
			string file = Path.Combine(Android.App.Host.AppDir ?? ".", "Resources", "layout", name + ".xml");
			View view = Build(XDocument.Load(file).Root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		private View Build(XElement element)
		{
			// Namespaces are dropped here: attributes are keyed by local name only, so same-named
			// attributes of two namespaces would clash.
			var attrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToDictionary(a => a.Name.LocalName, a => a.Value);
			IAttributeSet set = new AttributeSet(attrs);
			Type type = FindType(element.Name.LocalName);
			if (type == null)
				throw new InvalidOperationException("Binary XML: error inflating class " + element.Name.LocalName);
			View view = (View)Activator.CreateInstance(type, context, set);
			string value;
			if (attrs.TryGetValue("id", out value) && value.StartsWith("@android:id/"))
				view.Id = AndroidId(value.Substring(12));
			else if (attrs.TryGetValue("id", out value) && value.Contains("/"))
				view.Id = Android.App.Host.ResourceId("id", value.Substring(value.IndexOf('/') + 1));
			// Only id, visibility and text are applied here; on Android each view reads all of its
			// attributes itself.
			if (attrs.TryGetValue("visibility", out value))
				view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (attrs.TryGetValue("text", out value) && view is Android.Widget.TextView)
				((Android.Widget.TextView)view).Text = Android.Content.Res.Resources.ResolveText(value);
			ViewGroup group = view as ViewGroup;
			foreach (XElement child in element.Elements())
			{
				if (group != null)
					group.AddView(Build(child));
			}
			return view;
		}

		/// <summary>Android's own id (android.R.id) of that name, 0 when there is none.</summary>
		private static int AndroidId(string name)
		{
			var field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
			return field == null ? 0 : (int)field.GetValue(null);
		}

		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		private static Type FindType(string name)
		{
			Type type;
			if (types.TryGetValue(name, out type))
				return type;
			string[] candidates = name.Contains(".") ? new[] { name } : new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name };
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (string candidate in candidates)
				{
					type = assembly.GetType(candidate, false, true);
					if (type != null)
						return types[name] = type;
				}
			}
			return null;
		}
	}
}
