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

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}
	}
}
