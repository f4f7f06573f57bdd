/*
 * Builds the pages of a carousel of Balade on the item_carrousel layout: short and second title, a
 * large image and an optional sponsor logo. Before binding, the view to fill goes through
 * UITools.RecyclesBitmaps, whether it was just inflated or handed back for reuse. Like the other
 * section adapters, it forwards the IItemBaseAdapter calls to its BaseAdapter members, and reading
 * coordGpx at the end of GetView loads the walk's track or queues its download.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;

namespace telverio
{
    class BaladCarrouselAdapter : BaseAdapter<Balade>, IItemBaseAdapter
    {
        /// <summary>
        /// Count and the indexer read this array directly, so it must not be null.
        /// </summary>
        private Balade[] items;
        private Activity context;

        private View[] cachedView;
        private int nbCachedView = 5;
       
        public BaladCarrouselAdapter (Activity context, Balade[] items)
        {
            this.context = context;
            this.items = items;
        }
        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            if (cachedView == null) {
                    cachedView = new View[nbCachedView];

                    for (int i = 0; i < nbCachedView; i++) {
                        cachedView [i] = context.LayoutInflater.Inflate (Resource.Layout.item_carrousel, null);
                    }
                }
                
            Balade item = items [position];

			View view = convertView;
			if (view == null) // no view to re-use, create new
            {

                view = context.LayoutInflater.Inflate (Resource.Layout.item_carrousel, null);
                // Both branches pass the view about to be bound to UITools.RecyclesBitmaps before
                // any new image is set on it.
                UITools.RecyclesBitmaps(view);
            } else {
                UITools.RecyclesBitmaps(convertView);
            }

            // A null entry returns the view with no titles or images bound.
            if (item == null)
                return view;

            // The using blocks dispose only the managed wrappers returned by FindViewById once the
            // text is set; the TextViews stay in the layout.
            using (TextView shortTextView = view.FindViewById (Resource.Id.carousel_shorttitre) as TextView) {
                shortTextView.Text = item.shortTitle;
            }

            using (TextView longTextView = view.FindViewById(Resource.Id.carousel_longtitre) as TextView) {
                longTextView.Text = item.secondTitle;
            }

            ImageView img = view.FindViewById (Resource.Id.carousel_image) as ImageView;

            SetThumbnail (img, item);
            ImageView logoSponsor = view.FindViewById (Resource.Id.sponsor_image) as ImageView;
            SetLogoSponsor (logoSponsor, item);

            UITools.ChangeFont (null, view, MainActivity.HelveticaFont);
            // Reading the track loads it, or queues its download.
            _ = item.coordGpx;
			return view;
		}

        void SetThumbnail(ImageView img, Balade b)
        {
            // The page image gets the SEARCH_TAG_BIG tag before its URL is set.
            img.Tag = AutoRefreshActivity.SEARCH_TAG_BIG;

            if (img != null && img.Drawable != null) {
                if (img.Drawable is Android.Graphics.Drawables.BitmapDrawable) {
                    try {
                    } catch (Exception) {
                    }
                }
            }

            // Without a carousel illustration the image is still set, with an empty URL and the
            // default icon.
            if (b.illustration_image_carrousel == null)
            {
                img.SetUrlDrawable (string.Empty, MainActivity.default_icon);
                return;
            }

            img.SetUrlDrawable (b.illustration_image_carrousel.uri, MainActivity.default_icon);
        }

        void SetLogoSponsor(ImageView img, Balade b)
        {
            // With no sponsor or no sponsor miniature, the logo is hidden, so a reused page shows
            // no earlier logo.
            img.Visibility = ViewStates.Invisible;
            if (b.Sponsor == null)
                return;

            if (b.Sponsor.illustration_image_miniature == null)
                return;

            img.Visibility = ViewStates.Visible;
            img.SetUrlDrawable (b.Sponsor.illustration_image_miniature.uri, MainActivity.default_icon);
            img.SetScaleType(ImageView.ScaleType.FitXy);
            // LayoutParameters sizes are in pixels, so the logo is stretched by FitXy to 500 by
            // 500 pixels.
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

        public override Balade this[int position]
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
