// Stand-in for Android's adapters and adapter views: an adapter view asks its adapter for its rows.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public abstract class BaseAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual int ViewTypeCount {
			get { return 1; }
		}

		public virtual int GetItemViewType(int position)
		{
			return 0;
		}

		public virtual bool IsEnabled(int position)
		{
			return true;
		}

		/// <summary>
		/// Does nothing here; Android tells the registered observers so that attached views
		/// refresh.
		/// </summary>
		public void NotifyDataSetChanged()
		{
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			return Java.Lang.Object.FromValue(this[position]);
		}
	}

	/// <summary>Rows of text: each row is the layout given, a TextView showing the item.</summary>
	public class ArrayAdapter<T> : BaseAdapter
	{
		private readonly Context context;
		private readonly int resource;
		private readonly List<T> items = new List<T>();

		public ArrayAdapter(Context context, int textViewResourceId)
		{
			this.context = context;
			resource = textViewResourceId;
		}

		public void Add(T item)
		{
			items.Add(item);
			NotifyDataSetChanged();
		}

		public override int Count {
			get { return items.Count; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return Java.Lang.Object.FromValue(items[position]);
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A row layout that is not a TextView is returned untouched here, whereas Android's
			// ArrayAdapter throws IllegalStateException.
			View view = convertView ?? new LayoutInflater(context).Inflate(resource, parent, false);
			TextView text = view as TextView;
			if (text != null)
				text.Text = Convert.ToString(items[position]);
			return view;
		}
	}

	/// <summary>A view whose rows come from its adapter; a tap on row N fires its item click.</summary>
	public class AdapterView : ViewGroup
	{
		public AdapterView(Context context) : base(context) {}

		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public BaseAdapter Adapter { get; set; }

		public Android.Graphics.Color CacheColorHint { get; set; }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		/// <summary>
		/// Ignored here; Android moves the selection to that position.
		/// </summary>
		public virtual void SetSelection(int position)
		{
		}

		public override bool PerformItemTap(int index)
		{
			if (Adapter == null || index < 0 || index >= Adapter.Count || !Adapter.IsEnabled(index))
				return false;
			View row = Adapter.GetView(index, null, this);
			if (ItemClick != null)
				ItemClick(this, new ItemClickEventArgs(this, row, index, Adapter.GetItemId(index)));
			return true;
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) {}

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class GridView : AdapterView
	{
		public GridView(Context context) : base(context) {}

		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) {}
	}

	public class Gallery : AdapterView
	{
		public Gallery(Context context) : base(context) {}

		public Gallery(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public void SetSpacing(int spacing) {}
	}
}
