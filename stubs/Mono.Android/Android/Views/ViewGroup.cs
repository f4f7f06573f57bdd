// Stand-in for Android's android.view.ViewGroup, the window manager and its Display.
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public partial class ViewGroup : View
	{
		private readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) {}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}

		public int ChildCount {
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}

		public virtual void AddView(View child)
		{
			// A child that already has a parent is moved here; Android throws
			// IllegalStateException instead.
			if (child.Parent != null)
				child.Parent.RemoveView(child);
			children.Add(child);
			child.Parent = this;
		}

		public virtual void RemoveView(View child)
		{
			if (children.Remove(child))
				child.Parent = null;
		}

		public virtual void RemoveViews(int start, int count)
		{
			for (int i = 0; i < count; i++)
				RemoveView(children[start]);
		}

		public virtual void RemoveAllViews()
		{
			foreach (View child in children)
				child.Parent = null;
			children.Clear();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (View child in children)
			{
				View found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	public partial class ViewGroup
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }

			public int Height { get; set; }
		}

	}

	public class Display : Java.Lang.Object
	{
		/// <summary>
		/// Leaves outMetrics unchanged, unlike Android, which fills it with the display's size and
		/// density.
		/// </summary>
		public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
		{
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}
}
