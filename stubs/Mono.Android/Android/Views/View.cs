// Stand-in for Android's android.view.View: a view keeps its state (id, visibility, tag,
// background, children) and fires its click listeners on PerformClick.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public partial class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs)
		{
		}

		public Context Context { get; private set; }

		public Android.Content.Res.Resources Resources {
			get { return Context != null ? Context.Resources : null; }
		}

		public virtual int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public Java.Lang.Object Tag { get; set; }

		public ViewGroup Parent { get; internal set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public Drawable Background { get; set; }

		public int BackgroundResource { get; private set; }

		public event EventHandler Click;

		public bool Selected { get; set; }

		public ViewOverlay Overlay { get; } = new ViewOverlay();

		public bool Enabled { get; set; } = true;

		public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

		public void SetPadding(int left, int top, int right, int bottom) {}

		public bool RequestFocus()
		{
			return true;
		}

		public void RefreshDrawableState() {}

		public void Invalidate() {}

		public void PostInvalidate() {}

		/// <summary>Posts the action to the UI thread.</summary>
		public bool Post(Action action)
		{
			new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);
			return true;
		}

		public void SetBackgroundResource(int resid)
		{
			BackgroundResource = resid;
		}

		public void SetBackgroundColor(Color color)
		{
			Background = new ColorDrawable(color);
		}

		public void SetBackgroundDrawable(Drawable d)
		{
			Background = d;
		}

		public virtual bool PerformClick()
		{
			if (Click == null)
				return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		public View FindViewById(int id)
		{
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return FindViewTraversal(id) as T;
		}

		/// <summary>Stand-in hook: extra lines the device prints for this view (a map's markers ...), or null.</summary>
		public virtual string DescribeForScreen()
		{
			return null;
		}

		/// <summary>Stand-in hook: the device's "tap ID N" (a row, a tab, a marker); false when the view has no item N.</summary>
		public virtual bool PerformItemTap(int index)
		{
			return false;
		}

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}
	}
}
