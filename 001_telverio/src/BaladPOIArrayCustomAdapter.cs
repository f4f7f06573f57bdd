/*
 * Merges several titled sections into one flat list. Each section is a header string plus a child
 * IItemBaseAdapter, and takes 1 + child count positions: the header first, then the child's rows.
 * GetView, GetItem and GetItemViewType all walk the sections in the dictionary's enumeration
 * order, subtracting each section's size until the position falls inside one. Headers are drawn by
 * a string ArrayAdapter with the item_poi_luncher_header layout, use view type 0 and are disabled,
 * while each section's rows get their own range of view types.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Content;
using System.Collections.Generic;

namespace telverio
{
    public class BaladPOIArrayCustomAdapter : BaseAdapter
    {
        /// <summary>
        /// Holds the section titles in the order addSection received them; the section number found
        /// while walking the dictionary indexes into it.
        /// </summary>
        public ArrayAdapter<string> headers;

        public static int TYPE_SECTION_HEADER = 0;

        /// <summary>
        /// Keyed by section title. A repeated title makes Dictionary.Add throw ArgumentException
        /// after the title has already been added to headers.
        /// </summary>
        public Dictionary<string, IItemBaseAdapter> sections = new Dictionary<string, IItemBaseAdapter> ();

        public BaladPOIArrayCustomAdapter (Context context)
        {
            headers = new ArrayAdapter<string> (context, Resource.Layout.item_poi_luncher_header);
        }

        public void addSection (string section, IItemBaseAdapter adapter)
        {
            this.headers.Add (section);
            this.sections.Add (section, adapter);
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            int sectionnum = 0;
            foreach (string section in sections.Keys) {
                IItemBaseAdapter adapter = sections [section];
                // For example, with section A of 2 rows and B of 3, position 5 is past A's 3
                // positions, becomes 2 in B, and gives B's row 1.
                int size = adapter.IGetCount () + 1;

                // check if position inside this section 
                if (position == 0) {
                    return headers.GetView (sectionnum, convertView, parent);
                }
                if (position < size) {
                    return adapter.IGetView (position - 1, convertView, parent);
                }

                // otherwise jump into next section
                position -= size;
                sectionnum++;
            }
            // A position past the last section returns null.
            return null;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            int sectionnum = 0;
            foreach (string section in sections.Keys)
            {
                IItemBaseAdapter adapter = sections[section];
                int size = adapter.IGetCount() + 1;

                // check if position inside this section 
                if (position == 0)
                {
                    return headers.GetItem(sectionnum);
                }
                if (position < size)
                {
                    return adapter.IGetItem(position - 1);
                }

                // otherwise jump into next section
                position -= size;
                sectionnum++;
            }
            return null;
        }

        public override int Count
        {
            get
            {
                // total together all sections, plus one for each section header
                int total = 0;
                foreach (IItemBaseAdapter adapter in this.sections.Values)
                    total += adapter.IGetCount() + 1;
                return total;
            }
        }

        public override int ViewTypeCount
        {

            get
            {
                // assume that headers count as one, then total all sections
                int total = 1;
                foreach (IItemBaseAdapter adapter in this.sections.Values)
                    total += adapter.IViewTypeCount();
                return total;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Types start at 1 because 0 means header. With two single-type sections, A's rows get
            // type 1 and B's rows type 2.
            int type = 1;
            foreach (string section in this.sections.Keys)
            {
                IItemBaseAdapter adapter = this.sections[section];
                int size = adapter.IGetCount() + 1;

                // check if position inside this section 
                if (position == 0)
                    return TYPE_SECTION_HEADER;
                if (position < size)
                    return type + adapter.IGetItemViewType(position - 1);

                // otherwise jump into next section
                position -= size;
                type += adapter.IViewTypeCount();
            }
            // A position past the end gives -1, which IsEnabled treats as enabled.
            return -1;
        }

        public bool areAllItemsSelectable() {
            return false;
        }

        public override bool IsEnabled(int position) {
            // Header rows report type 0 and so cannot be clicked or selected.
            return GetItemViewType(position) != TYPE_SECTION_HEADER;
        }

        /// <summary>
        /// The id is the flat position, headers included.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
    }
}
