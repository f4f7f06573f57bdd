using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using UrlImageViewHelper;

namespace telverio
{
	/// <summary>
	/// Cette classe permet de visualiser la fiche d'un sponsor
	/// </summary>
	public class FragmentFicheSponsor : SBFragment
	{
		/// <summary>
		/// Set through SetSponsor, before the fragment's view is created.
		/// </summary>
		private Sponsor _currentSponsor;
        private ViewGroup _container;

		public FragmentFicheSponsor()
		{
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View thisView = inflater.Inflate(Resource.Layout.FicheSponsor, container, false);
            // The fragment's own view, not the parent container that other fragments' views may
            // share: the lookups and the recycling in OnDestroy keep to it.
            _container = (ViewGroup)thisView;
            UITools.ChangeFont(Activity, thisView, MainActivity.HelveticaFont);

			return thisView;
		}

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Only the bitmaps of this fragment's own view are recycled.
            UITools.RecyclesBitmaps(_container);
        }

		public void SetSponsor(Sponsor s)
		{
			this._currentSponsor = s;

		}

		public override void  OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            UITools.ChangeFont(Activity, View, MainActivity.HelveticaFont);
		}

		/// <summary>
		/// The fiche is filled once its view is created, where the lookups search.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			this.SetTitle(this._currentSponsor);
			this.SetDescription(this._currentSponsor);
			this.SetThumbnail(this._currentSponsor);
		}

		private void SetThumbnail(Sponsor s)
		{

			if (s == null)
				return;
            

            var ivThumb = _container.FindViewById<ImageView>(Resource.Id.aficheSponsorThumbnail);

			// With no miniature, an empty URL is passed so the default icon is shown.
			if (s.illustration_image_miniature == null)
			{
				ivThumb.SetUrlDrawable("", MainActivity.default_icon);
			}
			else
			{
                ivThumb.SetUrlDrawable(s.illustration_image_miniature.uri, MainActivity.default_icon);
			}

			ivThumb.SetScaleType(ImageView.ScaleType.FitXy);
			// Size is in raw pixels, not density-independent units.
			ivThumb.LayoutParameters.Width = LayoutConstants.IMAGE_SPONSOR_THUMBNAIL_IN_FICHE_WIDTH;
			ivThumb.LayoutParameters.Height = LayoutConstants.IMAGE_SPONSOR_THUMBNAIL_IN_FICHE_HEIGHT;
		}

		private void SetTitle(Sponsor s)
		{

			if (s == null)
			{
				Console.WriteLine("################ Sponsor is Null #################");
				return;
			}

            var title = _container.FindViewById<TextView>(Resource.Id.aficheSponsorTitle);


			if (title != null)
			{
				title.Text = s.name;

				String color_title = Customisation.Config("ItemFicheTitleColor");
				// An empty or missing colour entry keeps the layout's colour; a value that
				// ParseColor cannot read throws.
				if (color_title != null && color_title.Length > 0)
				{
					title.SetTextColor(Color.ParseColor(color_title));
				}

			}
		}

		private void SetDescription(Sponsor s)
		{
			if (s == null)
				return;

            var description = _container.FindViewById<TextView>(Resource.Id.aficheSponsorDescription);

			if (description != null)
			{
				description.Text = s.description;
				
			}
		}

	}
}
