/*
 * Shows the comments for one item id in a list. The constructor starts GetComments, which builds a
 * "getComment" request through VersionManager, runs it on a worker thread, parses the JSON reply
 * into a ListComment, swaps in its list and notifies the view. Until that reply is handled, Count
 * is 0 and no rows are drawn. GetView inflates item_comment when there is no view to reuse, then
 * fills the date and author line, the message and the rating icon.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using System.Threading.Tasks;
using Android.App;

namespace telverio
{
    class AvisAdapter : BaseAdapter
    {
        Activity context;
        ListView _lv;
        int id = -1;
        /// <summary>
        /// Starts empty, so Count is 0 until GetComments assigns the loaded list in place of this
        /// one.
        /// </summary>
        List<Comment> list = new List<Comment> ();

        public AvisAdapter (Activity context, int id, ListView lv)
        {
            this.context = context;
            this.id = id;
            _lv = lv;
            // GetComments is async void, so the constructor returns before any reply arrives and
            // rows appear only after NotifyDataSetChanged.
            GetComments (id);
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate (Resource.Layout.item_comment, null);

            var item = GetItem (position) as Comment;

            DateTime dt;
            // The date line is set only when the date string parses, and cleared otherwise.
            var dateParsed = DateTime.TryParse (item.date, out dt);
            if (dateParsed) {
                view.FindViewById<TextView> (Resource.Id.eltLabelItemCommentDate).Text = string.Format ("Posté le {0:dd MMMM yyyy} par {1}", dt, item.author);
            } else {
                view.FindViewById<TextView> (Resource.Id.eltLabelItemCommentDate).Text = string.Empty;
            }
            view.FindViewById<TextView>(Resource.Id.eltLabelItemCommentMessage).Text =  item.content;
            // The cast truncates the average, so a note_moy of 3.7 shows as 3.
            view.FindViewById<widgetIconNote> (Resource.Id.eltIconNote).SetNote ((int)item.note_moy);
            UITools.ChangeFont (null, view, MainActivity.HelveticaFont);

            return view;
        }

        public override Java.Lang.Object GetItem (int position)
        {
            return list [position];
        }

        public override long GetItemId (int position)
        {
            return position;
        }

        public override int Count {
            get {
                return list.Count;
            }
        }

        async void GetComments (int id)
        {
            string request = VersionManager.Instance.ConstructRequest ("getComment", id);
            // Only the blocking request runs on the thread pool. The await resumes on the context
            // captured when GetComments was called.
            string json = await Task.Run<string> (() => { return VersionManager.Instance.LaunchRequest (request); });
            ListComment loaded = VersionManager.Instance.ReceiveJSONUpdate<ListComment>(json);

            // No reply (LaunchRequest gives an empty string) or an unreadable one leaves the list empty.
            if (loaded == null)
                return;
            // The whole list is replaced rather than merged, then the view re-reads Count and
            // calls GetView again.
            list = loaded.liste_comment;
            NotifyDataSetChanged ();
        }
    }
}
