using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace telverio
{
	/// <summary>
	/// Joins the carrousel's sections (walks, then POIs, then the sponsor) into one row list, with
	/// no header rows; a row's view type is its section's TYPE.
	/// </summary>
	public class CarrouselArrayAdapter : BaseAdapter
	{
		public enum TYPE { BALADE, POI, SPONSOR }

		public int max_element = int.MaxValue;

		private readonly Activity context;
		private readonly List<IItemBaseAdapter> sections = new List<IItemBaseAdapter>();

		public CarrouselArrayAdapter(Activity context)
		{
			this.context = context;
		}

		public void addSection(string section, IItemBaseAdapter adapter)
		{
			sections.Add(adapter);
		}

		/// <summary>The section of a row and the row's position inside it.</summary>
		private int Locate(ref int position)
		{
			for (int i = 0; i < sections.Count; i++)
			{
				int count = sections[i].IGetCount();
				if (position < count)
					return i;
				position -= count;
			}
			return -1;
		}

		public override int Count {
			get { return System.Math.Min(max_element, sections.Sum(s => s.IGetCount())); }
		}

		public override int ViewTypeCount {
			get { return System.Enum.GetValues(typeof(TYPE)).Length; }
		}

		public override int GetItemViewType(int position)
		{
			return Locate(ref position);
		}

		public override Java.Lang.Object GetItem(int position)
		{
			int section = Locate(ref position);
			return section < 0 ? null : sections[section].IGetItem(position);
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			int section = Locate(ref position);
			return section < 0 ? null : sections[section].IGetView(position, convertView, parent);
		}
	}
}
