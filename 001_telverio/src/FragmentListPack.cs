/*
 * Shows a grid of packs and starts ad loads when a pack is picked. SetPacks, SetPacksFromApp or
 * SetPacksFromAppsExcept fills itemPacks, either directly or from the database, and rebuilds the
 * adapter. OnResume rebuilds it again, so the grid shows whichever array is current. A click
 * passes the pack at that position to UIManager and, when Customisation enables the ad server,
 * loads an interstitial and a video overlay. The fragment is the response handler for every ad
 * load it starts.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Galrelio.Android.Library;
using Com.Galrelio.Android.Library.Model;
using Com.Galrelio.Android.Library.UI;
using System;

namespace telverio
{
	/// <summary>
	/// Cette classe affiche la liste des packs pour une application
	/// </summary>
	public class FragmentListPack : SBFragment, Com.Galrelio.Android.Library.UI.SASAdView.IAdResponseHandler
	{
        enum SELECTION_MODE {ALL_PACKS_ON_APP, ALL_PACKS_EXCLUDING_APP, ALL_PACKS}

		/// <summary>
		/// This is the array the adapter shows and the click handler indexes by position. Each
		/// SetPacks variant replaces it.
		/// </summary>
		Pack[] itemPacks;

        /* Publicité */
        ViewGroup _container;
        MySASInterstitialView interstitialView;
		SASBannerView bannerView;

		public FragmentListPack(): base()
		{
		}

		public void SetPacks(Pack[] _packs)
		{
			
			itemPacks = _packs;
			// Before the fragment is attached, Activity is null, so CreateGrid returns without
			// building and OnResume builds the grid later.
			CreateGrid();
		}

		public void SetPacksFromApp(Application app)
		{
			itemPacks = DatabaseManager.Instance.GetPacksOfApplication(app).ToArray();
			CreateGrid();
		}

		public void SetPacksFromAppsExcept(Application app)
		{
			// The packs of every other application.
			itemPacks = DatabaseManager.Instance.GetAllPacksExceptFromApplication(app).ToArray();
			CreateGrid();
		}

        public override void OnDestroy()
        {
            base.OnDestroy();
            UITools.RecyclesBitmaps(_container);
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            base.OnCreateView(inflater, container, savedInstanceState);
            View thisView = inflater.Inflate(Resource.Layout.ListPack, container, false);
            // Stores the parent container, not the inflated view. CreateGrid, LoadBannerAd and
            // OnDestroy all search or recycle under it.
            _container = container;
            UITools.ChangeFont(Activity, thisView, MainActivity.HelveticaFont);

			return thisView;
		}

		public override void OnResume()
		{
			base.OnResume();

            MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.NORMAL);

			// Each call builds a new adapter; the grid keeps the one ItemClick handler it got first.
			CreateGrid();

		}

		GridView _clicksGrid;
		private GridView CreateGrid()
		{
			if (Activity == null)
				return null;

            var grid = _container.FindViewById<GridView>(Resource.Id.listsponsors);

			if (grid == null)
				return null;

			PackArrayCustomAdapter pa = new PackArrayCustomAdapter(Activity, itemPacks);
			grid.Adapter = pa;
			grid.CacheColorHint = Android.Graphics.Color.Transparent;

			// The click handler is attached once per grid instance. Without this check, every
			// OnResume would add another handler and a single click would select the pack several
			// times.
			if (_clicksGrid != grid)
			{
				_clicksGrid = grid;
				grid.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs args) { OnGridItemClick(args.Position); };
			}

			return grid;

		}

		private void OnGridItemClick(int position)
		{

			// itemPacks is read at click time, so the pack comes from the array current at the
			// click.
			UIManager.Instance.OnPackSelected(itemPacks[position]);

            if (Customisation.UsingSmartAdServer())
            {
                //LOAD INTERSTITIAL
                LoadInterstitialView();
                //LOAD VIDEO OVERLAY
                LoadVideoView();
            }
		}


        public void LoadBannerAd()
        {
            var layout = _container.FindViewById<LinearLayout>(Resource.Id.listpack_bannerlayout);
            //Define the placement ID
            int siteID = Customisation.SASSiteId();
            int bannerPlacementID = Customisation.SASBannerId();
            String pageID = Customisation.SASFichePageId();

            bannerView = new SASBannerView(Activity);
            bannerView.LayoutParameters = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            // The banner stays invisible until AdLoadingCompleted posts it visible.
            bannerView.Visibility = ViewStates.Invisible;
            layout.AddView(bannerView);

            // Loader
            View loader = new SASRotatingImageLoader(Activity);
            bannerView.LoaderView = loader;

            //Load the banner
            bannerView.LoadAd(siteID, pageID, bannerPlacementID, true, "", this);

        }

        private void LoadInterstitialView()
        {
            int siteID = Customisation.SASSiteId();
            int placementID = Customisation.SASInterstitialId();
            String pageID = Customisation.SASPackPageId();

            interstitialView = new MySASInterstitialView(Activity);
            View loader = new SASRotatingImageLoader(Activity);
            // Color(255, 255, 255, 1) is white with an alpha of 1 out of 255, so the loader
            // background is almost fully transparent.
            loader.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1));
            interstitialView.LoaderView = loader;
            interstitialView.LoadAd(siteID, pageID, placementID, true, "", this);
        }

        private void LoadVideoView()
        {
            int siteID = Customisation.SASSiteId();
            int placementID = Customisation.SASVideoLayerId();
            String pageID = Customisation.SASPackPageId();

            // This reuses the interstitialView field. After a click, the field holds the
            // video-overlay view, because it is created last.
            interstitialView = new MySASInterstitialView(Activity);
            View loader = new SASRotatingImageLoader(Activity);
            loader.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1));
            interstitialView.LoaderView = loader;
            interstitialView.LoadAd(siteID, pageID, placementID, true, "", this);
        }

        /// <summary>
        /// Called for every load that passes this fragment as handler, which means the banner and
        /// both interstitial loads. It only makes the banner visible, and Post queues that change
        /// on the view's thread.
        /// </summary>
        public void AdLoadingCompleted(SASAdElement element)
        {
            Console.WriteLine("Banner loading completed");
            if (bannerView != null) bannerView.Post(() => bannerView.Visibility = ViewStates.Visible);
        }

        /// <summary>
        /// Failures are only logged, and the banner stays invisible.
        /// </summary>
        public void AdLoadingFailed(Java.Lang.Exception exception)
        {
            Console.WriteLine("Banner loading faild. Exception : " + exception);
        }

		public interface OnPackSelectedListener
		{
			void OnItemSelected(Pack selected);
		}
	}
}
