/*
 * Feeds the carrousel's sponsor section, showing each sponsor's name and interstitial image with
 * an empty description. The IItemBaseAdapter methods forward to the BaseAdapter members, so code
 * that holds it through that interface gets the same views, count, types and items.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using UrlImageViewHelper;

namespace telverio
{
    class SponsorCarrouselAdapter : BaseAdapter<Sponsor>, IItemBaseAdapter
    {
        Sponsor[] items;
        Activity context;

        public SponsorCarrouselAdapter(Activity context, Sponsor[] items)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Binds the sponsor at position into a reused or newly inflated CarrouselContentItem view.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // An empty array gives no view.
            if (items.Length <= 0) return null;

            var item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.CarrouselContentItem, null);
            }

            // add title
            TextView title = view.FindViewById<TextView>(Resource.Id.title);
            title.Text = item.name;

            // add description
            TextView descr = view.FindViewById<TextView>(Resource.Id.description);
            // Cleared on every bind, so a recycled view shows no leftover description.
            descr.Text = "";

            // add thumbnail
            ImageView thumb = view.FindViewById<ImageView>(Resource.Id.thumbnail);
            SetThumbnail(thumb, item);

            UITools.ChangeFont(null, view, MainActivity.HelveticaFont);
            return view;
        }

        private void SetThumbnail(ImageView img, Sponsor s)
        {
            if (s == null) return;
            // A sponsor without an interstitial image gets an empty URL, so the default icon shows
            // rather than a reused view's previous picture.
            if (s.illustration_interstitiel == null)
            {
                img.SetUrlDrawable(string.Empty, MainActivity.default_icon);
                return;
            }
            img.SetUrlDrawable(s.illustration_interstitiel.uri, MainActivity.default_icon);
            // Scale type and fixed size are set only when an image exists.
            img.SetScaleType(ImageView.ScaleType.FitXy);
            img.LayoutParameters.Width = LayoutConstants.IMAGE_THUMBNAIL_IN_CARROUSEL_WIDTH;
            img.LayoutParameters.Height = LayoutConstants.IMAGE_THUMBNAIL_IN_CARROUSEL_HEIGHT;
        }


        public override long GetItemId(int position)
        {
            return position;
        }

        public override Sponsor this[int position]
        {
            // The array must not be null: the indexer and Count read it directly.
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Length; }
        }

        #region IItemBaseAdapter implementation

        /// <summary>
        /// Each of these methods forwards to its BaseAdapter counterpart, so both ways of reading
        /// the adapter agree.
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
            return ViewTypeCount;
        }

        public int IGetItemViewType(int position)
        {
            return GetItemViewType(position);
        }

        public Java.Lang.Object IGetItem(int position)
        {
            return GetItem(position);
        }

        #endregion
    }
}
