/*
 * Feeds a Gallery with square images loaded from the illustrations' URLs. SetIllustrations must
 * run before the adapter is used, since Count reads the URL array, which is null until then. Each
 * view is a LeftCropImage sized to 80% of the screen width, and it is tagged SEARCH_TAG_BIG when
 * big is set.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Runtime;

namespace telverio
{
	public class ImageAdapter : BaseAdapter
	{
        Context context;
        /// <summary>
        /// Read on each bind, so setting it affects only views bound afterwards.
        /// </summary>
        public bool big = false;
        string[] urls;

        public ImageAdapter(Context c)
        {
            context = c;
        }

        public override int Count
        {
             // Throws NullReferenceException if read before SetIllustrations.
             get { return urls.Length; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No item objects are exposed: GetItem returns null and every id is 0.
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }
            
        // create a new ImageView for each item referenced by the Adapter


        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = new LeftCropImage(context);
            }

            ImageView imageView = view as ImageView;
            if (big) {
                imageView.Tag = AutoRefreshActivity.SEARCH_TAG_BIG;
            }
            imageView.SetUrlDrawable(urls[position], MainActivity.default_icon);

            Android.Util.DisplayMetrics displayMetrics = MainActivity.mainActivity.Resources.DisplayMetrics;
            int width = displayMetrics.WidthPixels;
            // For example, a screen 1080 pixels wide gives sides of 864 pixels.
            float side = width * 0.8f;
            // The layout parameters are replaced on every bind, reused views included.
            imageView.LayoutParameters = new Gallery.LayoutParams((int)side, (int)side);
            imageView.SetScaleType(ImageView.ScaleType.Matrix);
            UITools.ChangeFont(null, imageView, MainActivity.HelveticaFont);

            return imageView;
        }

        public void SetIllustrations(System.Collections.Generic.List<Illustration> illustrations)
        {
            // Sized for every entry first, then cut down to the entries kept.
            urls = new string[illustrations.Count];
            int count = 0;
            foreach (Illustration illust in illustrations)
            {
                // Null illustrations are skipped and the array is cut to the ones kept. For
                // example, [a, null, b] gives urls [a, b] and a Count of 2.
                if (illust == null)
                    continue;
                urls[count] = illust.url;
                count++;
            }
            Array.Resize(ref urls, count);
        }
	}
}
