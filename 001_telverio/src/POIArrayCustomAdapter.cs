/*
 * Shows an array of POI as rows, using the item_betweencarousel_balade layout that
 * BaladArrayCustomAdapter also uses. Each row shows the POI title in the footer, hides the short
 * text, the time and the rating, sets the thumbnail, and shows the comment mark only when the POI
 * has content. The I-prefixed methods forward to the BaseAdapter members so the adapter can be a
 * section inside BaladPOIArrayCustomAdapter.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace telverio
{
	class POIArrayCustomAdapter : BaseAdapter<POI>, IItemBaseAdapter
	{
        /// <summary>
        /// Count and the indexer read this array directly, so it must not be null.
        /// </summary>
        private POI[] items;
        Activity context;

        public POIArrayCustomAdapter(Activity context, POI[] items)
		{
			this.context = context;
			this.items = items;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			POI item = items[position];

			View view = convertView;
			if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.item_betweencarousel_balade, null);

            TextView footerTextView = view.FindViewById(Resource.Id.item_betweencarou_footer) as TextView;
            footerTextView.Text = item.title;

            TextView shortTextView = view.FindViewById(Resource.Id.item_betweencarou_text) as TextView;
            // BaladArrayCustomAdapter does the reverse on this layout: it shows the short text and
            // hides the footer.
            shortTextView.Visibility = ViewStates.Gone;

            TextView timeTextView = view.FindViewById(Resource.Id.item_betweencarou_time) as TextView;
            timeTextView.Visibility = ViewStates.Gone;

            widgetIconNote rate = view.FindViewById(Resource.Id.item_betweencarou_note) as widgetIconNote;
            // Only the rating view is checked for null; a missing footer, text or time view would
            // throw here.
            if (rate != null)
            {
                rate.Visibility = ViewStates.Invisible;
            }

            ImageView img = view.FindViewById(Resource.Id.item_betweencarou_iconmin) as ImageView;
            SetThumbnail(img, item);

            // Invisible rather than Gone, so the mark's space is kept when there is no content.
            if (item.content != null && item.content.Length > 0)
            {
                view.FindViewById(Resource.Id.item_betweencarou_comment).Visibility = ViewStates.Visible;
            } else {
                view.FindViewById(Resource.Id.item_betweencarou_comment).Visibility = ViewStates.Invisible;
            }

            UITools.ChangeFont(null, view, MainActivity.HelveticaFont);

            return view;
		}

        void SetThumbnail(ImageView img, POI p)
        {
            if (img != null && img.Drawable != null) {
                if (img.Drawable is Android.Graphics.Drawables.BitmapDrawable) {
                    try {
                    } catch (Exception) {
                    }
                }
            }

            // Without a miniature the image is still set, with an empty URL and the default icon.
            if (p.illustration_image_miniature == null)
            {
                img.SetUrlDrawable (string.Empty, MainActivity.default_icon);
                return;
            }

            img.SetUrlDrawable (p.illustration_image_miniature.uri, MainActivity.default_icon);
        }

        /// <summary>
        /// The id is the position in the array.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override POI this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get
            {
                return items.Length;
            }
        }

        /// <summary>
        /// This and the I-methods below forward to the BaseAdapter members for callers that hold
        /// the adapter through IItemBaseAdapter.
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
