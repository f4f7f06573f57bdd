/*
 * Shows one illustration full screen. SetIllustration stores the illustration, OnCreateView
 * inflates the FullScreenImage layout, and OnResume finds the image view, tags it and loads the
 * illustration's URL with the default icon as placeholder. OnDestroy recycles the bitmaps under
 * the stored container.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using UrlImageViewHelper;
using Uri = Android.Net.Uri;

namespace telverio
{
	public class FragmentIllustration : SBFragment
	{
        private ViewGroup _container;
		private Illustration _currentIllustration; 

		public FragmentIllustration()
		{
		}

		public void SetIllustration(Illustration i)
		{
			_currentIllustration = i;
		}

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container ,savedInstanceState);

            View thisView = inflater.Inflate(Resource.Layout.FullScreenImage, container, false);
            // Stores the parent container, not the inflated view. The lookup in OnResume and the
            // recycling in OnDestroy both search under it.
            _container = container;
            UITools.ChangeFont(Activity, thisView, MainActivity.HelveticaFont);

			return thisView;
		}

		public override void OnResume()
		{
			base.OnResume();

            ImageView iv = this._container.FindViewById<ImageView>(Resource.Id.fullscreenImageFragment);
            iv.Tag = AutoRefreshActivity.SEARCH_TAG_BIG;
			// Nothing loads until SetIllustration has supplied an illustration. A later call takes
			// effect only at the next resume.
			if (iv != null && _currentIllustration != null)
			{
				iv.SetUrlDrawable(_currentIllustration.url, MainActivity.default_icon);
			}
		}

        public override void OnDestroy()
        {
            base.OnDestroy();
            UITools.RecyclesBitmaps(_container);
        }


        public interface OnIllustrationSelectedListener
        {
            void OpenIllustrationFragment(Illustration ill);
        }
	}
}
