/*
 * Builds carousel pages for POIs on the item_carrousel layout: title, second title, a large image
 * and an optional sponsor logo. The image is stretched to the fixed thumbnail size in
 * LayoutConstants, and the logo to 500 by 500 pixels. Unlike BaladCarrouselAdapter, it does not
 * pass views to UITools.RecyclesBitmaps or check for a null entry before binding. SetThumbnail
 * returns early on a null POI or image view, and SetLogoSponsor on a null image view.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace telverio
{
    class POICarrouselAdapter : BaseAdapter<POI>, IItemBaseAdapter
    {
        /// <summary>
        /// Count and the indexer read this array directly, so it must not be null.
        /// </summary>
        private POI[] items;
        Activity context;
       
        public POICarrouselAdapter (Activity context, POI[] items)
        {
            this.context = context;
            this.items = items;
        }
        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            POI item = items [position];

			View view = convertView;
			if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate (Resource.Layout.item_carrousel, null);

            TextView shortTextView = view.FindViewById (Resource.Id.carousel_shorttitre) as TextView;
            shortTextView.Text = item.title;

            TextView longTextView = view.FindViewById (Resource.Id.carousel_longtitre) as TextView;
            longTextView.Text = item.secondTitle;

            ImageView img = view.FindViewById (Resource.Id.carousel_image) as ImageView;
            SetThumbnail (img, item);

            ImageView logoSponsor = view.FindViewById (Resource.Id.sponsor_image) as ImageView;
            SetLogoSponsor (logoSponsor, item);

            UITools.ChangeFont (null, view, MainActivity.HelveticaFont);

            return view;
		}

        void SetThumbnail(ImageView img, POI p)
        {

            // A null POI or image view returns at once, leaving whatever image the reused page
            // already had.
            if (p == null)
                return;

            if (img == null)
                return;

            if (img != null && img.Drawable != null) {
                if (img.Drawable is Android.Graphics.Drawables.BitmapDrawable) {
                    try {
                    } catch (Exception) {
                    }
                }
            }

            // The tag is set only once both checks have passed.
            img.Tag = AutoRefreshActivity.SEARCH_TAG_BIG;

            // Without a carousel illustration the image is still set, with an empty URL and the
            // default icon.
            if (p.illustration_image_carrousel == null)
            {
                img.SetUrlDrawable (string.Empty, MainActivity.default_icon);
            } else {
                img.SetUrlDrawable (p.illustration_image_carrousel.uri, MainActivity.default_icon);
            }
            // The size fields are changed in place on the existing layout parameters, so the
            // layout must already have set them.
            img.SetScaleType(ImageView.ScaleType.FitXy);
            img.LayoutParameters.Width = LayoutConstants.IMAGE_THUMBNAIL_IN_CARROUSEL_WIDTH;
            img.LayoutParameters.Height = LayoutConstants.IMAGE_THUMBNAIL_IN_CARROUSEL_HEIGHT;
        }

        void SetLogoSponsor(ImageView img, POI p)
        {
            // With no view, the logo is left as it is. With no sponsor or no sponsor miniature it
            // is hidden, so a reused page shows no earlier logo.
            if (img == null)
                return;
            img.Visibility = ViewStates.Invisible;
            if (p.Sponsor == null)
                return;

            if (p.Sponsor.illustration_image_miniature == null)
                return;

            img.Visibility = ViewStates.Visible;
            img.SetUrlDrawable (p.Sponsor.illustration_image_miniature.uri, MainActivity.default_icon);
            img.SetScaleType(ImageView.ScaleType.FitXy);
            // LayoutParameters sizes are in pixels, so FitXy stretches the logo to 500 by 500
            // pixels.
            img.LayoutParameters.Width = 500;
            img.LayoutParameters.Height = 500;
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
            get { return items.Length; }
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
