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
		public event EventHandler DataSetChanged;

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

		public void NotifyDataSetChanged()
		{
			if (DataSetChanged != null)
				DataSetChanged(this, EventArgs.Empty);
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
			View view = convertView ?? new LayoutInflater(context).Inflate(resource, parent, false);
			TextView text = view as TextView;
			if (text != null)
				text.Text = Convert.ToString(items[position]);
			return view;
		}
	}

	public class ListView : ViewGroup
	{
		public ListView(Context context) : base(context) {}

		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public BaseAdapter Adapter { get; set; }
	}
}
