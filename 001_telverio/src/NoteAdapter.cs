/*
 * Shows a five-row breakdown of ratings for one item. As in AvisAdapter, the constructor starts an
 * async "getComment" request and swaps in the parsed comment list when it arrives. Each row pairs
 * a fixed label with the number of comments whose truncated note_moy equals the row position, and
 * the count is computed again on each GetItem.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using System.Threading.Tasks;
using System.Linq;
using Android.App;

namespace telverio
{
    public class NoteAdapter : BaseAdapter
    {
        Activity context;
        ListView _lv;
        int id = -1;
        List<Comment> list = new List<Comment> ();
        /// <summary>
        /// One label per row, indexed by position; with Count fixed at 5, this list must keep five
        /// entries.
        /// </summary>
        List<string> desc = new List<string> (new string[]{ "Superbe balade !", "Un bon moment", "Peut mieux faire", "Je n'ai pas aimé", "J'ai détesté" });

        public NoteAdapter (Activity context, int id, ListView lv)
        {
            this.context = context;
            this.id = id;
            _lv = lv;
            // Not awaited: until the reply arrives every row shows a count of 0.
            GetComments (id);
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate (Resource.Layout.item_note_rating, null);

            float note = (float)GetItem (position);

            view.FindViewById<TextView> (Resource.Id.labelDescriptionNote).Text = desc [position];
            // A count of 3 gives "(3 notes)", while 1 and 0 give "(1 note)" and "(0 note)".
            view.FindViewById<TextView> (Resource.Id.eltLabelItemNotePlanet).Text = string.Format("({0} {1})", (int)note, note > 1 ? "notes" : "note");

            return view;
        }

        public override Java.Lang.Object GetItem (int position)
        {
            if (list == null || list.Count () == 0)
                return 0;

            // Null comments are skipped and note_moy is truncated, so a 2.9 counts in row 2.
            return list.Where (item => item != null && (int)item.note_moy == position).ToList ().Count;
        }

        public override long GetItemId (int position)
        {
            return position;
        }

        public override int Count {
            get {
                // Always five rows, whatever the comments hold.
                return 5;
            }
        }

        async void GetComments (int id)
        {
            string request = VersionManager.Instance.ConstructRequest ("getComment", id);
            string json = await Task.Run<string> (() => { return VersionManager.Instance.LaunchRequest (request); });
            ListComment loaded = VersionManager.Instance.ReceiveJSONUpdate<ListComment>(json);
            // A failed request or an unparsable reply keeps the current list.
            if (loaded == null || loaded.liste_comment == null)
                return;

            list = loaded.liste_comment;
            NotifyDataSetChanged ();
        }
    }
}
