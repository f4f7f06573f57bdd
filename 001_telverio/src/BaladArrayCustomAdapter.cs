/*
 * Shows an array of Balade as rows of the item_betweencarousel_balade layout, with the short
 * title, the duration, a thumbnail, a difficulty level and a rating. Each GetView also asks
 * VersionManager for the walk's rating without waiting for it, and reads coordGpx. The I-prefixed
 * methods forward to the BaseAdapter members, so the adapter can serve as a section inside
 * BaladPOIArrayCustomAdapter.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace telverio
{
	public class BaladArrayCustomAdapter : BaseAdapter<Balade>, IItemBaseAdapter
	{
        /// <summary>
        /// Kept as given: Count and the indexer read it directly, so it must not be null.
        /// </summary>
        private Balade[] items;
		private Activity context;

		public BaladArrayCustomAdapter (Activity context, Balade[] items)
		{
			this.context = context;
			this.items = items;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			Balade item = items [position];
            // Not awaited: the rating drawn further down uses whatever item.note holds at this
            // moment.
            VersionManager.Instance.AskForBaladeNoteAsync(item);

			View view = convertView;
			if (view == null) // no view to re-use, create new
				view = context.LayoutInflater.Inflate (Resource.Layout.item_betweencarousel_balade, null);

            TextView shortTextView = view.FindViewById (Resource.Id.item_betweencarou_text) as TextView;
            shortTextView.Text = item.shortTitle;

            TextView footerTextView = view.FindViewById (Resource.Id.item_betweencarou_footer) as TextView;
            // POIArrayCustomAdapter uses the same layout and does the opposite: it shows this
            // footer and hides the short text.
            footerTextView.Visibility = ViewStates.Gone;

			TextView timeTextView = view.FindViewById (Resource.Id.item_betweencarou_time) as TextView;
            // For example "2:30" becomes "2h30". A null or empty duration writes an empty string,
            // so a reused row keeps no earlier time.
            timeTextView.Text = string.IsNullOrEmpty(item.caracteristiques_parcours_duree) ? string.Empty : item.caracteristiques_parcours_duree.Replace(":", "h");

			ImageView img = view.FindViewById (Resource.Id.item_betweencarou_iconmin) as ImageView;

            SetThumbnail (img, item);

            widgetIconDifficulty niv = view.FindViewById (Resource.Id.item_betweencarou_niveau) as widgetIconDifficulty;
            int lvl;
            // The difficulty is shown only when the level is a plain integer string. Invisible
            // otherwise, as the rating below.
            var ok = Int32.TryParse (item.caracteristiques_parcours_niveau_unique, out lvl);
            if (ok) {
                niv.SetLevel (lvl);
                niv.Visibility = ViewStates.Visible;
            } else {
                niv.Visibility = ViewStates.Invisible;
            }

            widgetIconNote rate = view.FindViewById (Resource.Id.item_betweencarou_note) as widgetIconNote;
            // A note of 0 or below hides the rating and keeps its space.
            if (item.note > 0) {
                rate.SetNote (item.note);
                rate.Visibility = ViewStates.Visible;
            } else {
                rate.Visibility = ViewStates.Invisible;
            }

            UITools.ChangeFont (null, view, MainActivity.HelveticaFont);
            // Reading the track loads it, or queues its download.
            _ = item.coordGpx;
			return view;
		}

        void SetThumbnail(ImageView img, Balade b)
        {
            if (img != null && img.Drawable != null) {
                if (img.Drawable is Android.Graphics.Drawables.BitmapDrawable) {
                    try {
                    } catch (Exception) {
                    }
                }
            }

            // The call still happens, with an empty URL and the default icon, instead of leaving
            // the image untouched.
            if (b.illustration_image_miniature == null)
            {
                img.SetUrlDrawable (string.Empty, MainActivity.default_icon);
                return;
            }
            img.SetUrlDrawable (b.illustration_image_miniature.uri, MainActivity.default_icon);

        }

        /// <summary>
        /// The id is the position, so it changes if the array order changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Balade this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Length; }
        }

        /// <summary>
        /// This and the I-methods below only forward to the BaseAdapter members for callers that
        /// hold the adapter through IItemBaseAdapter.
        /// </summary>
        public View IGetView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public int IGetCount()
        {
            return Count;
        }

        public int IViewTypeCount()
        {
            return this.ViewTypeCount;
        }

        public int IGetItemViewType(int position)
        {
            return this.GetItemViewType(position);
        }

        public Java.Lang.Object IGetItem(int position)
        {
            return this.GetItem(position);
        }
    }
}
