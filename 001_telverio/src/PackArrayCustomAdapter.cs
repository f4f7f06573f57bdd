/*
 * Shows packs as carrousel items, each with a thumbnail, the pack title and, when the pack names a
 * sponsor, the sponsor's logo. The thumbnail comes from the pack's main image, then its first
 * balade's carrousel image, then its first POI's, and falls back to the default icon when none is
 * found. Count and the indexer accept a null array.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System;
using System.Runtime;
using UrlImageViewHelper;

namespace telverio
{
    class PackArrayCustomAdapter : BaseAdapter<Pack>
    {
        Activity context;
        Pack[] items = new Pack[0];

        public PackArrayCustomAdapter(Activity context, Pack[] items) 
            : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Binds the pack at position into a reused or newly inflated CarrouselItem view; each
        /// setter returns early when its view or the pack is missing.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.CarrouselItem, null);
            }

            // A null pack returns the view unchanged, so a recycled view keeps the previous pack's
            // content.
            if (item == null) // no item
            {
                return view;
            }

            var img = view.FindViewById<ImageView>(Resource.Id.imgThumbnail);
            SetThumbnail(img, item, view);

            var tv = view.FindViewById<TextView>(Resource.Id.txtTitle);
            SetTitle(tv, item, view);

            var sponsorLogo = view.FindViewById<ImageView>(Resource.Id.imgThumbnailSponsor);
            SetThumbnailSponsorLogo(sponsorLogo, item);

            UITools.ChangeFont(null, view, MainActivity.HelveticaFont);

            return view;
        }

        private void SetTitle(TextView tv, Pack p, View view)
        {
            if (tv == null) return;
            if (p == null) return;
            tv.Text = p.title;
        }

        private void SetThumbnail(ImageView img, Pack p, View view)
        {
            if (img == null) return;
            if (p == null) return;
            if (img != null && img.Drawable != null && img.Drawable is BitmapDrawable)
            {
                try
                {

                }
                catch (Exception e) { }
            }

            // The first image found wins: main image, then the first balade's, then the first
            // POI's; a null first entry is skipped.
            Illustration ill = p.illustration_image_principale;
            if (ill == null)
            {
                if (p.baladesObj.Count > 0 && p.baladesObj[0] != null)
                {
                    ill = p.baladesObj[0].illustration_image_carrousel;
                }
                if (ill == null && p.poisObj.Count > 0 && p.poisObj[0] != null)
                {
                    ill = p.poisObj[0].illustration_image_carrousel;
                }
            }
            if (ill == null)
            {
                // An empty URL with the default icon, so a recycled view does not keep another
                // pack's picture.
                img.SetUrlDrawable("", MainActivity.default_icon);
            }
            else 
            {
                img.SetUrlDrawable(ill.uri, MainActivity.default_icon);
            }

            // Fixed thumbnail size and 8-pixel padding, set on every bind.
            img.LayoutParameters.Width = LayoutConstants.IMAGE_PACK_THUMBNAIL_IN_GRID_WIDTH;
            img.LayoutParameters.Height = LayoutConstants.IMAGE_PACK_THUMBNAIL_IN_GRID_HEIGHT;
            img.SetPadding(8, 8, 8, 8);
        }

        private void SetThumbnailSponsorLogo(ImageView img, Pack p)
        {
            // Without a sponsor_id the logo is hidden; otherwise the sponsor is loaded from the
            // database.
            if (p == null) return;
            if (p.sponsor_id != null)
            {
                Sponsor s = DatabaseManager.Instance.GetSponsorOfPack(p);
                // A missing image view leaves the row as it is; a missing sponsor hides the logo,
                // so a reused row keeps no previous pack's logo.
                if (img == null) return;
                if (s == null)
                {
                    img.Visibility = ViewStates.Invisible;
                    return;
                }
                img.Visibility = ViewStates.Visible;

                // The logo URL is looked up through GetIllustration with the sponsor's miniature
                // reference.
                img.SetUrlDrawable(DatabaseManager.Instance.GetIllustration(s.illustration_image_miniature_url).uri, MainActivity.default_icon);
                img.LayoutParameters.Width = LayoutConstants.IMAGE_PACK_THUMBNAIL_LOGO_WIDTH;
                img.LayoutParameters.Height = LayoutConstants.IMAGE_PACK_THUMBNAIL_LOGO_HEIGHT;
                img.SetPadding(8, 8, 8, 8);
            }
            else
            {
                img.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// The position is the id, so ids stay stable only while the array is unchanged.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Pack this[int position]
        {
            // A null array gives null items and a count of 0, so an adapter without data shows
            // nothing.
            get { if (items == null) return null; return items[position]; }
        }

        public override int Count
        {
            get { if (items == null) return 0; return items.Length; }
        }

    }
}
