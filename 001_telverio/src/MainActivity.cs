/*
 * Runs the app's four-tab main screen and the shared search bar above it, and holds static state
 * that other screens read: the last known coordinates, the sort mode, the filter flag and the
 * advanced-filter widgets. Tab screens register search, info or map listeners. The bar's buttons
 * move the bar through BAR_MODE states in ChangeBarMode and resubmit the current query to the
 * registered search listener so it can refilter. CompareBalade and ComparePOI are static item
 * predicates that read the advanced bar's checkboxes and text fields through the static
 * mainActivity, so OnCreate must have run before they are used. The ConstructType...FormItem
 * methods rebuild those checkbox grids from loaded data, and UpdateFilter keeps each grid's "Tous"
 * box consistent with its other boxes, while location updates run from OnResume to OnPause and are
 * forwarded to a map that activated this as its location source.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using System;
using System.Text;
using System.IO;
using SQLite;
using System.Collections.Generic;
using Android.Content;
using Org.Json;
using Android.Gms.Maps;
using Android.Locations;
using Android.Graphics;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Gms.Maps.Model;
using Newtonsoft.Json;
using Com.Galrelio.Android.Library.UI;
using Com.Galrelio.Android.Library.Model;
using Com.Galrelio.Android.Library;
using Android.Content.PM;
using System.Linq;

namespace telverio
{
	/// <summary>
	/// OnCreate stores the latest instance in mainActivity, and every static helper below finds its
	/// views through that field, so calling one of them before OnCreate throws a
	/// NullReferenceException.
	/// </summary>
	[Activity(Icon = "@drawable/icon")]
	public class MainActivity : TabActivity, ILocationListener, ILocationSource, SeBaladerSharedInterface, SASAdView.IAdResponseHandler
	{
		/* Statics */
		public static MainActivity mainActivity = null;
		/// <summary>
		/// Shared sort choice. It starts at NAME, only the sort popup's buttons change it, and each
		/// change is followed by a resubmit of the current query.
		/// </summary>
		public static SORT_MODE sortMode = SORT_MODE.NAME;
		public static bool showAd = true;
		/// <summary>
		/// The value -1 means not resolved yet. The default_icon getter replaces it with the
		/// looked-up resource id on first read.
		/// </summary>
		private static int _default_icon = -1;

		/* Attributes */
		private bool filter = false;
		/// <summary>
		/// Set by RegisterSearchCallback. The filter bar buttons and the sort popup resubmit the
		/// current query to it through SearchView.IOnQueryTextListener, and each of them skips the
		/// resubmit while it is null.
		/// </summary>
		private ISearchListener _searchListener = null;
		/// <summary>
		/// Receives the map button's checked state on every click. When it is null, clicks on the
		/// map button change only the button itself.
		/// </summary>
		public IClickMapListener mapListener = null;
		private IInfosListener _infoListener = null;
		public LocationManager locMgr;
		/// <summary>
		/// True from OnPause until the next OnResume. Other code reads it through isPaused().
		/// </summary>
		public bool _isPaused = false;
		/// <summary>
		/// Filled from the Helvetica.ttf asset in OnCreateView. The end of OnCreate applies it to
		/// the whole content view.
		/// </summary>
		public static Typeface HelveticaFont = null;
		public static TypefaceStyle HelveticaFontStyle = TypefaceStyle.Normal;

		/* Searchbar/Filter management */
		public BAR_MODE _mode = BAR_MODE.NORMAL;

		/* Tabs management */
		private string[] TabTags = { "ALaUne", "Recherche", "Ailleurs", "MesBalades" };
		/// <summary>
		/// These hold string resource ids, not drawable ids: each string names an icon file that
		/// CreateTab loads from the icon folder. Entry i of both arrays belongs to TabTags[i].
		/// </summary>
		private int[] tabNormalPath = null;
		private int[] tabOverPath = null;

		/* Maps management */
		private ILocationSourceOnLocationChangedListener mapLocListener = null;

		/// <summary>
		/// LoadInterstitialAd and LoadVideoAd both assign this field, so it refers only to the
		/// interstitial most recently started.
		/// </summary>
		private MySASInterstitialView interstitialView;
		/// <summary>
		/// Null until LoadBannerAd runs. AdLoadingCompleted checks for null before showing it,
		/// because interstitial loads report to the same handler.
		/// </summary>
		SASBannerView bannerView;

		/* Interfaces */
		public IInfosListener infoListener
		{
			get { return _infoListener; }
			// Setting the listener also shows or hides the info button: hidden for null, visible
			// otherwise, so the button only appears when a click has a receiver. The content view
			// must already be set, or FindViewById returns null here.
			set
			{
				_infoListener = value;
				if (_infoListener == null)
				{
					FindViewById(Resource.Id.image_infos).Visibility = ViewStates.Gone;
				}
				else
				{
					FindViewById(Resource.Id.image_infos).Visibility = ViewStates.Visible;
				}
			}
		}
		/* Locations */
		public static double _latitude = 0;
		/// <summary>
		/// Both coordinates start at 0 and keep the last fix after updates stop in OnPause. A
		/// reading of 0,0 therefore means no fix has arrived since the process started.
		/// </summary>
		public static double _longitude = 0;
		/// <summary>
		/// Unlike the two coordinates, this is only updated while a map listener is active (see
		/// OnLocationChanged).
		/// </summary>
		public static Location LastLocation = null;

		public bool isPaused()
		{
			return _isPaused;
		}

		/// <summary>
		/// Resolved lazily on first read and then cached in _default_icon. It needs mainActivity to
		/// be set, so it can only be read after OnCreate.
		/// </summary>
		public static int default_icon
		{
			get
			{
				if (_default_icon < 0)
				{
					// The resource name comes from the package name, lower-cased, with dots turned
					// into underscores. For example, package "a.b.c" gives "a_b_c_defaulticon".
					string iconName = mainActivity.PackageName.ToLower().Replace(".", "_") + "_defaulticon";
					// GetIdentifier returns 0 when no such drawable exists. Since 0 is not below
					// 0, a missing icon is cached as 0 and never looked up again.
					_default_icon = mainActivity.Resources.GetIdentifier(iconName, "drawable", mainActivity.PackageName);
				}
				return _default_icon;
			}
		}

		public int GetDefaultIcon()
		{
			return default_icon;
		}

		/// <summary>
		/// The framework calls this while views are being created. It sets the shared static font,
		/// which OnCreate later applies through UITools.ChangeFont.
		/// </summary>
		public override View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
		{
			HelveticaFont = Typeface.CreateFromAsset(Assets, "Helvetica.ttf");
			return base.OnCreateView(parent, name, context, attrs);
		}

		/// <summary>
		/// A tab calls this to take over the search bar. Passing null (as ChangeBarMode does for
		/// NORMAL) detaches the query listener and leaves the bar's visibility as it was.
		/// </summary>
		public void RegisterSearchCallback(ISearchListener listener)
		{
			// Every registration first clears the advanced filter fields and toolbar toggles, so a
			// filter set on one tab does not carry over to the next listener.
			ResetFilter();

			SearchView searchView = FindViewById<SearchView>(Resource.Id.search_bar_edittext);
			// The listener must also implement SearchView.IOnQueryTextListener. A non-null
			// listener that does not implement it makes this cast throw, and then the fields below
			// are never updated.
			searchView.SetOnQueryTextListener((SearchView.IOnQueryTextListener)listener);

			this._searchListener = listener;

			if (_searchListener != null)
			{
				// The listener decides between the editable search box and a fixed title. When the
				// listener gives no title, both are hidden.
				if(_searchListener.ShowSearch()) {
					FindViewById(Resource.Id.search_bar_edittext).Visibility = ViewStates.Visible;
					FindViewById(Resource.Id.title).Visibility = ViewStates.Gone;
				} else {
					FindViewById(Resource.Id.search_bar_edittext).Visibility = ViewStates.Gone;
					String titleStr = _searchListener.GetTitle();
					if(titleStr != null) {
						FindViewById<TextView>(Resource.Id.title).Text = titleStr;
						FindViewById(Resource.Id.title).Visibility = ViewStates.Visible;
						// An empty or missing ItemFicheTitleColor setting keeps the title's
						// current color. Otherwise the value must be a string that
						// Color.ParseColor accepts, or it throws.
						String color = Customisation.Config("ItemFicheTitleColor");
						if(color != null && color.Length > 0) {
							FindViewById<TextView>(Resource.Id.title).SetTextColor (Android.Graphics.Color.ParseColor(color));
						}
					} else {
						FindViewById(Resource.Id.title).Visibility = ViewStates.Gone;
					}
				}

				if(_searchListener.ShowAdvancedSearch()) {
					FindViewById(Resource.Id.image_advanced_search).Visibility = ViewStates.Visible;
				} else {
					FindViewById(Resource.Id.image_advanced_search).Visibility = ViewStates.Gone;
				}
			}
		}

		/// <summary>
		/// Toggles between NORMAL and SEARCH_MODE. Any mode other than NORMAL leads to SEARCH_MODE,
		/// so from ADVANCED_SEARCH_MODE one call drops back to SEARCH_MODE.
		/// </summary>
		public void SwitchNormalSearchMode()
		{
			if(_mode == BAR_MODE.NORMAL) {
				ChangeBarMode(BAR_MODE.SEARCH_MODE);
			} else {
				ChangeBarMode(BAR_MODE.NORMAL);
			}
		}

		/// <summary>
		/// From SEARCH_MODE this opens the advanced panel. From any other mode, including
		/// ADVANCED_SEARCH_MODE itself, it returns to SEARCH_MODE.
		/// </summary>
		public void SwitchAdvancedSearchMode()
		{
			if(_mode == BAR_MODE.SEARCH_MODE) {
				ChangeBarMode(BAR_MODE.ADVANCED_SEARCH_MODE);
			} else {
				ChangeBarMode(BAR_MODE.SEARCH_MODE);
			}
		}

		/// <summary>
		/// From ADVANCED_SEARCH_MODE this opens the filter panel. From any other mode, including
		/// ADVANCED_SEARCH_FILTER_MODE, it returns to ADVANCED_SEARCH_MODE, so repeated calls
		/// toggle between the two.
		/// </summary>
		public void SwitchFilterSearchMode()
		{
			if(_mode == BAR_MODE.ADVANCED_SEARCH_MODE) {
				ChangeBarMode(BAR_MODE.ADVANCED_SEARCH_FILTER_MODE);
			} else {
				ChangeBarMode(BAR_MODE.ADVANCED_SEARCH_MODE);
			}
		}

		/// <summary>
		/// Same toggle as SwitchFilterSearchMode but with ADVANCED_SEARCH_SORT_MODE. ChangeBarMode
		/// has no case for that value, so entering it changes only _mode and leaves every panel as
		/// it was.
		/// </summary>
		public void SwitchSortSearchMode()
		{
			if(_mode == BAR_MODE.ADVANCED_SEARCH_MODE) {
				ChangeBarMode(BAR_MODE.ADVANCED_SEARCH_SORT_MODE);
			} else {
				ChangeBarMode(BAR_MODE.ADVANCED_SEARCH_MODE);
			}
		}

		/// <summary>
		/// The mode is stored before the views are changed, so the Switch... methods read the new
		/// value on their next call. Each case sets the visibility of all four bar backgrounds, so
		/// a case does not depend on the mode it leaves.
		/// </summary>
		public void ChangeBarMode(BAR_MODE mode) 
		{
			_mode = mode;

			View searchBackground = FindViewById(Resource.Id.search_bar_background);
			View infoBackground = FindViewById(Resource.Id.info_bar_background);
			View advBackground = FindViewById(Resource.Id.adv_bar_background);
			View sortBackground = FindViewById(Resource.Id.sort_bar_background);
			SearchView searchView = FindViewById<SearchView>(Resource.Id.search_bar_edittext);

			switch(mode) {
			// Returning to NORMAL unregisters the search listener. Through RegisterSearchCallback
			// this also resets all advanced filter fields, and the map button is unchecked.
			case BAR_MODE.NORMAL:
				searchBackground.Visibility = ViewStates.Visible;
				infoBackground.Visibility = ViewStates.Gone;
				advBackground.Visibility = ViewStates.Gone;
				sortBackground.Visibility = ViewStates.Gone;
				RegisterSearchCallback(null);
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Checked = false;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Visibility = ViewStates.Visible;
				break;
			// The info bar layout hides the map toggle entirely and unchecks it.
			case BAR_MODE.INFOS:
				searchBackground.Visibility = ViewStates.Gone;
				infoBackground.Visibility = ViewStates.Visible;
				advBackground.Visibility = ViewStates.Gone;
				sortBackground.Visibility = ViewStates.Gone;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Checked = false;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Visibility = ViewStates.Gone;
				break;
			case BAR_MODE.SEARCH_MODE:
				searchBackground.Visibility = ViewStates.Gone;
				infoBackground.Visibility = ViewStates.Visible;
				advBackground.Visibility = ViewStates.Gone;
				sortBackground.Visibility = ViewStates.Gone;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Checked = false;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Visibility = ViewStates.Visible;
				break;
			// The advanced modes leave the map button's Checked state alone, so a map shown before
			// opening the panel stays on.
			case BAR_MODE.ADVANCED_SEARCH_MODE:
				searchBackground.Visibility = ViewStates.Gone;
				infoBackground.Visibility = ViewStates.Visible;
				advBackground.Visibility = ViewStates.Visible;
				sortBackground.Visibility = ViewStates.Gone;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Visibility = ViewStates.Visible;
				break;
			case BAR_MODE.ADVANCED_SEARCH_FILTER_MODE:
				searchBackground.Visibility = ViewStates.Gone;
				infoBackground.Visibility = ViewStates.Visible;
				advBackground.Visibility = ViewStates.Visible;
				sortBackground.Visibility = ViewStates.Visible;
				FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button).Visibility = ViewStates.Visible;
				break;

			}
		}

		/// <summary>
		/// The order matters here. mainActivity is set before Main.Initialize and any static helper
		/// runs, and SetContentView comes before every FindViewById below.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			RequestWindowFeature(WindowFeatures.NoTitle);
			mainActivity = this;
			telverio.Main.Initialize(this);
			SetContentView(Resource.Layout.MainLayout);
			RequestedOrientation = ScreenOrientation.Portrait;

			/* Tab initialization */
			tabNormalPath = new int[]
			{
				Resource.String.FileNameIconALaUneTabNormal,
				Resource.String.FileNameIconSearchItemsTabNormal,
				Resource.String.FileNameIconOtherPacksTabNormal,
				Resource.String.FileNameIconMesBaladesTabNormal
			};

			tabOverPath = new int[]
			{
				Resource.String.FileNameIconALaUneTabOver,
				Resource.String.FileNameIconSearchItemsTabOver,
				Resource.String.FileNameIconOtherPacksTabOver,
				Resource.String.FileNameIconMesBaladesTabOver
			};

			// Each tab gets its tag, a label looked up through Customisation.Config from a string
			// resource, and the normal and selected icon file names at the same array index.
			CreateTab(typeof(ActivityALaUne), 			TabTags[0], 
				Customisation.Config(GetString(Resource.String.ALaUneTabName)), 
				tabNormalPath[0], 
				tabOverPath[0]);

			CreateTab(typeof(ActivitySearchItems), 		TabTags[1], 
				Customisation.Config(GetString(Resource.String.SearchTabName)), 
				tabNormalPath[1], 
				tabOverPath[1]);

			CreateTab(typeof(ActivityOtherPacks), 		TabTags[2], 
				Customisation.Config(GetString(Resource.String.OtherTabName)), 
				tabNormalPath[2], 
				tabOverPath[2]);

			CreateTab(typeof(ActivityMesBalades), 		TabTags[3], 
				Customisation.Config(GetString(Resource.String.MesBaladesTabName)), 
				tabNormalPath[3], 
				tabOverPath[3]);

			TabHost.TabWidget.StripEnabled = false;
			// Every tab switch triggers a generation-0 garbage collection through OnTabChanged.
			TabHost.TabChanged += (sender, e) => { this.OnTabChanged (sender, e); };

			telverio.widgetImageButtonCustomisable wFilter = FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_filter);
			// This handler leaves the button checked in both branches and switches the filter mode
			// each time. The filter flag follows the button, so it is on after the click.
			wFilter.Click += (sender, e) => { 
				filter = wFilter.Checked;
				if(filter) {
					SwitchFilterSearchMode();
				} else  {
					wFilter.Checked = true;
					filter = true;
					SwitchFilterSearchMode();
				}
			};

			// Advanced search toggles between SEARCH_MODE and ADVANCED_SEARCH_MODE through
			// SwitchAdvancedSearchMode.
			this.FindViewById(Resource.Id.image_advanced_search).Click += (sender, e) =>
			{
				SwitchAdvancedSearchMode();
			};

			// Closes or opens the filter panel, then resubmits the current query so the listener
			// re-runs its filtering with the current box states.
			this.FindViewById(Resource.Id.adv_bar_visibility).Click += (sender, e) =>
			{
				SwitchFilterSearchMode();
				SearchView searchView = FindViewById<SearchView> (Resource.Id.search_bar_edittext);
				if(_searchListener != null) {
					((SearchView.IOnQueryTextListener)_searchListener).OnQueryTextSubmit(searchView.Query);
				}
			};

			// Same as the visibility button, but it also unchecks the filter toggle. The filter
			// flag itself is not cleared here; OnEndFiltering does that.
			this.FindViewById(Resource.Id.adv_bar_end).Click += (sender, e) =>
			{
				SwitchFilterSearchMode();
				wFilter.Checked = false;
				SearchView searchView = FindViewById<SearchView> (Resource.Id.search_bar_edittext);
				if(_searchListener != null) {
					((SearchView.IOnQueryTextListener)_searchListener).OnQueryTextSubmit(searchView.Query);
				}
			};


			// The sort panel is a popup over the content rather than a bar mode. A second click
			// dismisses it (see ShowSortPopup).
			this.FindViewById(Resource.Id.image_sort).Click += (sender, e) => {
				ShowSortPopup(this.FindViewById(Resource.Id.adv_bar_background));
			};

			// The button has already toggled its own Checked state when Click fires, so the
			// listener receives the state after the click.
			telverio.widgetImageButtonCustomisable w = FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_map_button);
			w.Click += (sender, e) => { 
				widgetImageButtonCustomisable wimg = sender as widgetImageButtonCustomisable;

				if (this.mapListener != null) {
					this.mapListener.OnMapClicked (wimg.Checked);
				}
			};

			telverio.widgetImageButtonCustomisable infosButton = FindViewById<telverio.widgetImageButtonCustomisable>(telverio.Resource.Id.image_infos);
			infosButton.Click += (sender, e) => 
			{
				if(infoListener != null) {
					infoListener.OnInfosClicked();
				}
			};

			// The manager is kept for OnResume and OnPause, which request and remove updates on
			// it.
			locMgr = GetSystemService( Context.LocationService ) as Android.Locations.LocationManager;

			UITools.ChangeFont(this, FindViewById(Android.Resource.Id.Content), HelveticaFont);

			showAd = true;
		}

		protected override void OnResume()
		{
			base.OnResume();
			_isPaused = false;

			String locationProvider = LocationManager.GpsProvider;
			Criteria locCriteria = new Criteria();
			locCriteria.Accuracy = Accuracy.Coarse;
			locCriteria.PowerRequirement = Power.Medium;

			// The GPS default set above is always overwritten here. GetBestProvider with true
			// picks among enabled providers for coarse accuracy and medium power, and returns null
			// when none matches, in which case no updates are requested.
			locationProvider = locMgr.GetBestProvider(locCriteria, true);
			if (locationProvider != null)
			{
				if (locMgr.IsProviderEnabled(locationProvider))
				{
					// Asks for updates at most every 1000 ms with no minimum distance, delivered
					// to OnLocationChanged on this activity.
					locMgr.RequestLocationUpdates(locationProvider, 1000, 0, this);
				}
				else
				{
					Log.Debug(Application.LOGCAT, "No Location");
				}
			}
			GC.Collect(GC.MaxGeneration);
		}

		public void LaunchActivityUpdateAvailable() {
			this.StartActivity (typeof(ActivityUpdateAvailable));
		}

		public void SetBaladeStarted(bool start) {
			FragmentFicheBalade.isBaladeStarted = start;
		}

		/// <summary>
		/// Google Maps calls Activate when this object is set as a map's location source. From then
		/// on, OnLocationChanged forwards fixes to the given listener until Deactivate clears it.
		/// </summary>
		public void Activate(ILocationSourceOnLocationChangedListener p0)
		{
			this.mapLocListener = p0;
		}

		public void Deactivate()
		{
			this.mapLocListener = null;
		}

		/// <summary>
		/// Pairs with the request in OnResume, so no location updates arrive while the activity is
		/// paused.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();
			_isPaused = true;

			locMgr.RemoveUpdates(this);
		}

		/* Tab management */
		private void OnTabChanged(object sender, TabHost.TabChangeEventArgs e)
		{
			GC.Collect(0);
		}

		/// <summary>
		/// Builds one tab whose content is the given activity. Its indicator is a state list
		/// drawable that shows the normal icon file when the tab is not selected and the "over"
		/// file when it is.
		/// </summary>
		private void CreateTab(Type activityType, string tag, string label, int stringFileNameId, int stringFileNameIdSelected)
		{
			var intent = new Intent(this, activityType);
			// ClearTop makes the tab's intent reuse an existing instance of the tab activity
			// instead of stacking a new one on top of it.
			intent.AddFlags(ActivityFlags.ClearTop);
			using (TabHost.TabSpec spec = TabHost.NewTabSpec(tag))
			{
				// The icon file path is the ICON folder joined with the file name held in the
				// given string resource.
				using (Bitmap bitmap = BitmapFactory.DecodeFile(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), Resources.GetString(stringFileNameId))))
				{
					using (StateListDrawable res = new StateListDrawable())
					{
						using (Drawable drawable = new BitmapDrawable(Resources, bitmap))
						{
							// A negative attribute id in a state set means "state absent", so this
							// entry applies when the tab is not selected.
							res.AddState(new int[] { -global::Android.Resource.Attribute.StateSelected }, drawable);
							using (Bitmap bitmapSelected = BitmapFactory.DecodeFile(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), Resources.GetString(stringFileNameIdSelected))))
							{
								using (Drawable drawableSelected = new BitmapDrawable(Resources, bitmapSelected))
								{
									res.AddState(new int[] { global::Android.Resource.Attribute.StateSelected }, drawableSelected);

									if (drawable != null)
									{
										spec.SetIndicator(PrepareTabView(label, res));
									}
									else
									{
										spec.SetIndicator(label, res);
									}
									spec.SetContent(intent);
								}
							}
						}
					}
				}
				TabHost.AddTab(spec);
			}
		}


		/// <summary>
		/// Adds a banner view to bannerContainer and starts loading it. This activity is passed as
		/// the response handler, so the result arrives in AdLoadingCompleted or AdLoadingFailed.
		/// </summary>
		public void LoadBannerAd()
		{
			LinearLayout bannerContainer = FindViewById<LinearLayout>(Resource.Id.bannerContainer);

			/* Banner init */
			int siteID = Customisation.SASSiteId();
			// Site, banner format and page ids all come from Customisation, so each build's
			// configuration picks the ad placement.
			int bannerId = Customisation.SASBannerId();

			string pageId = Customisation.SASFichePageId();
			bannerView = new SASBannerView(this);
			bannerView.LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			// The banner starts invisible while it loads. AdLoadingCompleted makes it visible.
			bannerView.Visibility = ViewStates.Invisible;
			bannerContainer.AddView(bannerView);
			SASRotatingImageLoader loaderView = new SASRotatingImageLoader(this);
			bannerView.LoaderView = loaderView;
			bannerView.LoadAd(siteID, pageId.ToString(), bannerId, true, string.Empty, this);
		}

		/// <summary>
		/// Sets the ad library's logging and default loading timeout to 5000, then loads an
		/// interstitial using the home page id and the interstitial format id.
		/// </summary>
		private void LoadInterstitialAd() 
		{ 	
			/* Init Smartadserver SDK. */
			SASAdView.EnableLogging();
			SASAdView.DefaultAdLoadingTimeout = 5000;
			int siteId = Customisation.SASSiteId();
			int formatId = Customisation.SASInterstitialId();
			String pageId = Customisation.SASHomePageId();

			interstitialView = new MySASInterstitialView(this);

			/* Display a rotating image while ad is loading. */
			SASRotatingImageLoader loaderView = new SASRotatingImageLoader(this);
			// The color constructor's arguments are red, green, blue and alpha, so this is white
			// with alpha 1 out of 255, close to fully transparent.
			loaderView.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1));
			interstitialView.LoaderView = loaderView;
			interstitialView.LoadAd(siteId,  pageId.ToString(), formatId, true, string.Empty, this);
		}

		/// <summary>
		/// Same as LoadInterstitialAd except for the format id. It replaces interstitialView in the
		/// same way.
		/// </summary>
		private void LoadVideoAd() 
		{ 	
			/* Init Smartadserver SDK. */
			SASAdView.EnableLogging();
			SASAdView.DefaultAdLoadingTimeout = 5000;
			int siteId = Customisation.SASSiteId();
			int formatId = Customisation.SASVideoLayerId();
			String pageId = Customisation.SASHomePageId();

			interstitialView = new MySASInterstitialView(this);

			/* Display a rotating image while ad is loading. */
			SASRotatingImageLoader loaderView = new SASRotatingImageLoader(this);
			loaderView.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1));
			interstitialView.LoaderView = loaderView;
			interstitialView.LoadAd(siteId,  pageId.ToString(), formatId, true, string.Empty, this);
		}

		/// <summary>
		/// These are shared by the banner and interstitial loads, since both pass this activity as
		/// the handler. A completed load shows the banner, if one was loaded.
		/// </summary>
		public void AdLoadingCompleted(SASAdElement element)
		{
			Console.WriteLine ("Banner loading completed");
			// The view is only touched on the UI thread. A completed interstitial load also passes
			// through here, and then shows the banner only if one exists.
			RunOnUiThread (() => { if (bannerView != null) bannerView.Visibility = ViewStates.Visible; });
		}

		/// <summary>
		/// Only logs. A failed banner stays invisible, as LoadBannerAd left it.
		/// </summary>
		public void AdLoadingFailed(Java.Lang.Exception exception)
		{
			Console.WriteLine ("Banner loading faild. Exception : " + exception);
		}

		/// <summary>
		/// Inflates the custom tab layout and fills its image and text. CreateTab uses this instead
		/// of the plain label-and-icon indicator.
		/// </summary>
		private View PrepareTabView(string text, Drawable icon)
		{
			View view = LayoutInflater.Inflate(Resource.Layout.anTab, null);
			ImageView iv = (ImageView)view.FindViewById(Resource.Id.imagetab);
			TextView tv = (TextView)view.FindViewById(Resource.Id.texttab);
			iv.SetImageDrawable(icon);
			tv.Text = (text);
			return view;
		}

		public enum URL_LOADER_TYPE
		{
			GET_BALADES_UPDATE,
			GET_ALL_BALADES,
			GET_POIS_UPDATE,
			GET_ALL_POIS,
			GET_ALAUNE_CONTENT
		}

		/// <summary>
		/// The bar states handled by ChangeBarMode. The Switch... methods move between adjacent
		/// states in pairs.
		/// </summary>
		public enum BAR_MODE
		{
			NORMAL,
			SEARCH_MODE,
			ADVANCED_SEARCH_MODE,
			ADVANCED_SEARCH_FILTER_MODE,
			ADVANCED_SEARCH_SORT_MODE,
			INFOS
		}

		/// <summary>
		/// Stored in the static sortMode by the sort popup. The registered search listener is
		/// resubmitted after each change, so it can order results by the new mode.
		/// </summary>
		public enum SORT_MODE
		{
			NAME,
			DISTANCE,
			DUREE,
			DIFFICULTE
		}

		/// <summary>
		/// Returns true when the department field is missing or empty, so an unused field filters
		/// nothing.
		/// </summary>
		public static bool AdvancedCompareBaladeDpmt(Balade item) 
		{
			TextView dpmt = mainActivity.FindViewById<TextView> (telverio.Resource.Id.depunit);
			// The department must match the typed text exactly, ignoring case, while the free-text
			// query allows partial matches. A walk without department does not match.
			if(dpmt != null && dpmt.Text.Length > 0 && (item.georeferencement_departement2 == null || !item.georeferencement_departement2.ToUpper().Equals (dpmt.Text.ToUpper()))) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Same rule as the department check: an empty or missing field passes every walk.
		/// Otherwise the postal code must equal the typed text exactly, ignoring case, and a walk
		/// without postal code fails.
		/// </summary>
		public static bool AdvancedCompareBaladeCP(Balade item) 
		{	
			TextView cp = mainActivity.FindViewById<TextView> (telverio.Resource.Id.edit_text_cp);
			if(cp != null && cp.Text.Length > 0 && (item.georeferencement_code_postal == null || !item.georeferencement_code_postal.ToUpper ().Equals (cp.Text.ToUpper ()))) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Child 0 of the activity grid is the "Tous" box built by ConstructTypeActivityFormItem,
		/// and the rest are one box per activity. The walk passes if "Tous" is checked or if any
		/// checked box's label contains one of its activities, ignoring case.
		/// </summary>
		public static bool AdvancedCompareBaladeType(Balade item) 
		{

			GridLayout gridLayout = mainActivity.FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_activite);
			CheckBox cb_tout = (CheckBox)gridLayout.GetChildAt (0);
			List<CheckBox> list_cb = new List<CheckBox> ();
			for (int i = 1; i < gridLayout.ChildCount; i++) {
				list_cb.Add ((CheckBox)gridLayout.GetChildAt (i));
			}

			if (cb_tout != null && cb_tout.Checked) {
				return true;
			}

			// With "Tous" unchecked, a walk with an empty activity list matches nothing and fails.
			// For example, activity "ski" would match a checked box labelled "Ski nordique".
			foreach (string activity in item.activitiesList) {
				foreach (CheckBox cb in list_cb) {
					if (cb.Text.ToUpper().Contains (activity.ToUpper()) && cb.Checked) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the same grid layout as the activity check: child 0 is "Tous", and the level boxes
		/// follow in the order ConstructTypeLevelFormItem sorted them.
		/// </summary>
		public static bool AdvancedCompareBaladeLevel(Balade item) 
		{

			GridLayout gridLayout = mainActivity.FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_level);
			CheckBox cb_tout = (CheckBox)gridLayout.GetChildAt (0);
			List<CheckBox> list_cb = new List<CheckBox> ();
			for (int i = 1; i < gridLayout.ChildCount; i++) {
				list_cb.Add ((CheckBox)gridLayout.GetChildAt (i));
			}

			if (cb_tout != null && cb_tout.Checked) {
				return true;
			}

			foreach (CheckBox cb in list_cb) {
				// The level check is a substring test on the label, so a level name that is part
				// of another label matches both boxes. A walk without level matches none.
				if (item.caracteristiques_parcours_niveau != null && cb.Text.ToUpper().Contains (item.caracteristiques_parcours_niveau.ToUpper()) && cb.Checked) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Child 0 of the POI type grid is "Tous". When it is checked every POI passes; otherwise
		/// the POI's classification name must be contained, ignoring case, in a checked box's
		/// label.
		/// </summary>
		public static bool AdvancedComparePOIType(POI item) 
		{
			GridLayout gridLayout = mainActivity.FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_poi_type);
			CheckBox cb_tout = (CheckBox)gridLayout.GetChildAt (0);
			List<CheckBox> list_cb = new List<CheckBox> ();
			for (int i = 1; i < gridLayout.ChildCount; i++) {
				list_cb.Add ((CheckBox)gridLayout.GetChildAt (i));
			}

			if (cb_tout != null && cb_tout.Checked) {
				return true;
			}

			foreach (CheckBox cb in list_cb) {
				// A POI without classification matches no type box.
				if (item.diffusion_classification != null && cb.Text.ToUpper ().Contains (item.diffusion_classification.name.ToUpper ()) && cb.Checked) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Passes when any duration box is missing, when "tout" is checked, or when the walk's
		/// duration is missing or unparsable. Only a readable duration outside every checked range
		/// fails.
		/// </summary>
		public static bool AdvancedCompareBaladeTime(Balade item) 
		{
			CheckBox cb0 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_tout);
			CheckBox cb1 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_1);
			CheckBox cb2 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_2);
			CheckBox cb3 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_3);
			CheckBox cb4 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_4);
			CheckBox cb5 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_5);

			if (cb0 == null || cb1 == null || cb2 == null || cb3 == null || cb4 == null || cb5 == null) {
				return true;
			}

			if (cb0.Checked) {
				return true;
			}

			// Durations are read as "hours:minutes". A value with no colon is not filtered out.
			if (item.caracteristiques_parcours_duree == null || !item.caracteristiques_parcours_duree.Contains (":")) {
				return true;
			}

			// Only the first two parts are used. For example, "1:30:00" still gives 1 hour and 30
			// minutes.
			String[] strs = item.caracteristiques_parcours_duree.Split (':' );

			String hours = strs[0];
			String minutes = strs [1];

			int i_minutes = 0, i_hours = 0;

			if (!int.TryParse (hours, out i_hours) || !int.TryParse (minutes, out i_minutes)) {
				return true;
			}

			// Converts to fractional hours, with float division so minutes are not truncated. For
			// example, "1:30" gives 1 + 30/60 = 1.5.
			float fdur = i_hours + (float)i_minutes / 60;

			// The ranges are up to 1, above 1 up to 2, above 2 up to 3, above 3 up to 4, and above
			// 4 hours. The walk passes if its range's box is checked. For example, 1.5 passes only
			// when box 2 is checked, and exactly 2.0 belongs to box 2, not box 3.
			if (!((cb1.Checked && fdur <= 1))) {
				if (!((cb2.Checked && fdur <= 2 && fdur > 1))) {
					if (!((cb3.Checked && fdur <= 3 && fdur > 2))) {
						if (!((cb4.Checked && fdur <= 4 && fdur > 3))) {
							if (!((cb5.Checked && fdur > 4))) {
								return false;
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// A null walk never passes the advanced filter.
		/// </summary>
		public static bool AdvancedCompareBalade(Balade item) 
		{
			if (item == null) {
				return false;
			}

			// The && chain stops at the first failing check, so the later checks, which read the
			// grids and parse the duration, run only for walks that already passed postal code and
			// department.
			return AdvancedCompareBaladeCP (item) && AdvancedCompareBaladeDpmt (item) && AdvancedCompareBaladeTime (item) && AdvancedCompareBaladeType (item) && AdvancedCompareBaladeLevel(item);
		}

		/// <summary>
		/// POIs are filtered only by type. The postal code, department, duration and level fields
		/// do not apply to them.
		/// </summary>
		public static bool AdvancedComparePOI(POI item) 
		{
			if (item == null) {
				return false;
			}
			return AdvancedComparePOIType (item);
		}

		/// <summary>
		/// Clears the instance filter flag and unchecks the filter toggle, so the next
		/// CompareBalade and ComparePOI calls skip the advanced checks.
		/// </summary>
		public static void OnEndFiltering() {
			mainActivity.filter = false;
			widgetImageButtonCustomisable wFilter = mainActivity.FindViewById<widgetImageButtonCustomisable> (telverio.Resource.Id.image_filter);
			wFilter.Checked = false;
		}

		/// <summary>
		/// Combines the advanced filter, used only while the filter flag is on, with a free-text
		/// query. An item must pass both.
		/// </summary>
		public static bool CompareBalade(Balade item, string query) 
		{	
			bool filterValue = true;
			if (mainActivity.filter) {
				filterValue = AdvancedCompareBalade (item);
			} 

			// With an empty query, the result is just the filter result. With the filter off this
			// is true for any item.
			if (query == null || query.Length == 0) {
				return filterValue;
			}

			// The query matches as a case-insensitive substring of the department, postal code or
			// short title. For example, "75" matches postal code "75011", and "loire" matches a
			// title containing "Loire".
			return item != null && filterValue
				&& ((item.georeferencement_departement2 != null && item.georeferencement_departement2.ToUpper ().Contains (query.ToUpper ()))
				|| (item.georeferencement_code_postal != null && item.georeferencement_code_postal.ToUpper ().Contains (query.ToUpper ()))
				|| ((item.shortTitle != null && item.shortTitle.ToUpper ().Contains (query.ToUpper ())) 
					)
				);
		}

		/// <summary>
		/// Same logic as CompareBalade for POIs, except that the advanced part checks only the type
		/// and the postal code is read from georeferencement_cp.
		/// </summary>
		public static bool ComparePOI(POI item, string query) {		
			bool filterValue = true;
			if (mainActivity.filter) {
				filterValue = AdvancedComparePOI (item);
			} 

			if (query == null || query.Length == 0) {
				return filterValue;
			}

			return item != null && filterValue
				&& ((item.georeferencement_departement2 != null && item.georeferencement_departement2.ToUpper().Contains(query.ToUpper()))
					|| (item.georeferencement_cp != null && item.georeferencement_cp.ToUpper().Contains(query.ToUpper()))
					|| ((item.shortTitle != null && item.shortTitle.ToUpper().Contains(query.ToUpper())) 
						)
					);
		}

		/* Location management */
		public void OnProviderEnabled(string provider)
		{
		}

		/// <summary>
		/// These three ILocationListener callbacks do nothing. A provider turned on or off is
		/// picked up at the next OnResume, which chooses the best enabled provider again.
		/// </summary>
		public void OnProviderDisabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, Availability status, Bundle extras)
		{
		}

		/// <summary>
		/// latitude() and longitude() return the static coordinates, which are 0 until the first
		/// fix.
		/// </summary>
		public double latitude() {
			return _latitude;
		}


		public double longitude() {
			return _longitude;
		}

		/// <summary>
		/// Coordinates are updated on every non-null fix, so distance sorting can use them even
		/// without a map.
		/// </summary>
		public void OnLocationChanged(Location location)
		{
			if (location != null)
			{
				_latitude = location.Latitude;
				_longitude = location.Longitude;

				// LastLocation and the map are updated only while a map has activated this
				// location source.
				if (this.mapLocListener != null)
				{
					LastLocation = location;
					this.mapLocListener.OnLocationChanged(location);
				}
			}
		}

		/// <summary>
		/// Puts the advanced filter back to its defaults: duration "tout" checked with the other
		/// five cleared, level "Tous" checked with its children cleared, postal code and department
		/// emptied, and the advanced, filter and sort toggles unchecked.
		/// </summary>
		public static void ResetFilter() {
			CheckBox cb0 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_tout);
			CheckBox cb1 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_1);
			CheckBox cb2 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_2);
			CheckBox cb3 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_3);
			CheckBox cb4 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_4);
			CheckBox cb5 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_5);

			// Only cb0 is null-checked, so the other five duration boxes are expected to exist
			// whenever cb0 does.
			if (cb0 != null) {
				cb0.Checked = true;
				cb1.Checked = false;
				cb2.Checked = false;
				cb3.Checked = false;
				cb4.Checked = false;
				cb5.Checked = false;

				cb0.Click += (sender, e) => {UpdateFilter(sender);};
				cb1.Click += (sender, e) => {UpdateFilter(sender);};
				cb2.Click += (sender, e) => {UpdateFilter(sender);};
				cb3.Click += (sender, e) => {UpdateFilter(sender);};
				cb4.Click += (sender, e) => {UpdateFilter(sender);};
				cb5.Click += (sender, e) => {UpdateFilter(sender);};
			}

			// Only the level grid is reset here. The activity and POI type grids are reset when
			// ConstructTypeActivityFormItem and ConstructTypePOIFormItem rebuild them with "Tous"
			// checked.
			GridLayout gridLayout = mainActivity.FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_level);
			CheckBox cb_tout = (CheckBox)gridLayout.GetChildAt (0);
			if (cb_tout != null) {
				cb_tout.Checked = true;
				for (int i = 1; i < gridLayout.ChildCount; i++) {
					((CheckBox)gridLayout.GetChildAt (i)).Checked = false;
					((CheckBox)gridLayout.GetChildAt (i)).Click+= (sender, e) => {UpdateFilter(sender);};
				}
				cb_tout.Click += (sender, e) => {UpdateFilter(sender);};
			}

			TextView cp = mainActivity.FindViewById<TextView> (telverio.Resource.Id.edit_text_cp);
			if(cp != null) {
				cp.Text = string.Empty;
			}

			TextView dpmt = mainActivity.FindViewById<TextView> (telverio.Resource.Id.depunit);
			if(dpmt != null) {
				dpmt.Text = string.Empty;
			}

			// These three toggles are looked up without a null check, so the layout must contain
			// all of them.
			mainActivity.FindViewById<widgetImageButtonCustomisable>(telverio.Resource.Id.image_advanced_search).Checked = false;
			mainActivity.FindViewById<widgetImageButtonCustomisable>(telverio.Resource.Id.image_filter).Checked = false;
			mainActivity.FindViewById<widgetImageButtonCustomisable>(telverio.Resource.Id.image_sort).Checked = false;
		}
	
		/// <summary>
		/// Keeps each group's "all" box consistent with its children after a click. The same logic
		/// runs for the duration boxes, the level grid and the activity grid, whichever box was
		/// clicked; the POI type grid is not handled.
		/// </summary>
		public static void UpdateFilter(object sender) {
			CheckBox cb0 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_tout);
			CheckBox cb1 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_1);
			CheckBox cb2 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_2);
			CheckBox cb3 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_3);
			CheckBox cb4 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_4);
			CheckBox cb5 = mainActivity.FindViewById<CheckBox> (telverio.Resource.Id.adv_duration_5);


			if (cb0 != null) {
				// Checking "all" clears the specific boxes. Any other click sets "all" to true
				// exactly when no specific box is checked. For example, checking box 2 unchecks
				// "all", and unchecking the last specific box checks it again. Clicking a checked
				// "all" to uncheck it reaches the else branch with no children checked, so it is
				// checked again and cannot be cleared on its own.
				if (cb0.Checked && sender == cb0) {
					cb1.Checked = false;
					cb2.Checked = false;
					cb3.Checked = false;
					cb4.Checked = false;
					cb5.Checked = false;
				} else {
					cb0.Checked = !cb1.Checked && !cb2.Checked && !cb3.Checked && !cb4.Checked && !cb5.Checked;
				}
			}

			GridLayout gridLayout = mainActivity.FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_level);
			CheckBox cb_tout = (CheckBox)gridLayout.GetChildAt (0);
			if (cb_tout != null) {
				// Same rule for the level grid, where child 0 is "Tous" and the children follow
				// from index 1.
				if (cb_tout.Checked && sender == cb_tout) {
					for (int i = 1; i < gridLayout.ChildCount; i++) {
						((CheckBox)gridLayout.GetChildAt (i)).Checked = false;
					}
				} else {
					bool child_checked = false;
					for (int i = 1; i < gridLayout.ChildCount; i++) {
						child_checked = child_checked || ((CheckBox)gridLayout.GetChildAt (i)).Checked;
					}
					cb_tout.Checked = !child_checked;
				}
			}

			// Same rule for the activity grid. A box from another group reaches the else branch
			// here, which only recomputes "Tous" from this grid's boxes.
			gridLayout = mainActivity.FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_activite);
			cb_tout = (CheckBox)gridLayout.GetChildAt (0);
			if (cb_tout != null) {
				if (cb_tout.Checked && sender == cb_tout) {
					for (int i = 1; i < gridLayout.ChildCount; i++) {
						((CheckBox)gridLayout.GetChildAt (i)).Checked = false;
					}
				} else {
					bool child_checked = false;
					for (int i = 1; i < gridLayout.ChildCount; i++) {
						child_checked = child_checked || ((CheckBox)gridLayout.GetChildAt (i)).Checked;
					}
					cb_tout.Checked = !child_checked;
				}
			}
		}

		/// <summary>
		/// sortIsRunning stops a sort button from starting a second resubmit while one is still
		/// running. sortPopup is non-null exactly while the popup is open.
		/// </summary>
		static bool sortIsRunning = false;
		static PopupWindow sortPopup = null;
		/// <summary>
		/// A toggle: when the popup is open this closes it, unchecks the sort button and returns
		/// null. Otherwise it opens a popup the size of the content view, centered over it, and
		/// returns it. The menuItemView argument is not used for placement.
		/// </summary>
		public static PopupWindow ShowSortPopup(View menuItemView) {
			if (sortPopup != null) {
				sortPopup.Dismiss();
				sortPopup = null;
				mainActivity.FindViewById<widgetImageButtonCustomisable> (telverio.Resource.Id.image_sort).Checked = false;
				return sortPopup;
			}
			
			SearchView searchView = mainActivity.FindViewById<SearchView> (telverio.Resource.Id.search_bar_edittext);

			LayoutInflater layoutInflater = mainActivity.LayoutInflater;
			View popupView = layoutInflater.Inflate (telverio.Resource.Layout.sort_clickable, null);
			/* Get the dimensions of the top-level window */
			View root_view = mainActivity.FindViewById (Android.Resource.Id.Content);

			// The content view must already be laid out. Before layout its width and height are 0,
			// and the popup would be empty.
			sortPopup = new PopupWindow (popupView, root_view.Width, root_view.Height);

			// Each radio button starts checked only if it matches the current sortMode, so
			// reopening the popup shows the last choice.
			if (sortMode == MainActivity.SORT_MODE.DIFFICULTE) {
				popupView.FindViewById<RadioButton> (telverio.Resource.Id.dif_button).Checked = true;
			}
			popupView.FindViewById<Button> (telverio.Resource.Id.dif_button).Click += (sender, e) => {
				sortMode = MainActivity.SORT_MODE.DIFFICULTE;
				// The resubmit makes the search listener run its query again with the new
				// sortMode. The query text comes from the search box captured when the popup
				// opened.
				if (!sortIsRunning && mainActivity._searchListener != null) {
					sortIsRunning = true;
					((SearchView.IOnQueryTextListener)mainActivity._searchListener).OnQueryTextSubmit (searchView.Query);
					sortIsRunning = false;
				}
			};

			if (sortMode == MainActivity.SORT_MODE.NAME) {
				popupView.FindViewById<RadioButton> (telverio.Resource.Id.name_button).Checked = true;
			}
			popupView.FindViewById<Button> (telverio.Resource.Id.name_button).Click += (sender, e) => {
				sortMode = MainActivity.SORT_MODE.NAME;
				if (!sortIsRunning && mainActivity._searchListener != null) {
					sortIsRunning = true;
					((SearchView.IOnQueryTextListener)mainActivity._searchListener).OnQueryTextSubmit (searchView.Query);
					sortIsRunning = false;
				}
			};

			if (sortMode == MainActivity.SORT_MODE.DISTANCE) {
				popupView.FindViewById<RadioButton> (telverio.Resource.Id.dist_button).Checked = true;
			}
			popupView.FindViewById<Button> (telverio.Resource.Id.dist_button).Click += (sender, e) => {
				sortMode = MainActivity.SORT_MODE.DISTANCE;
				if (!sortIsRunning && mainActivity._searchListener != null) {
					sortIsRunning = true;
					((SearchView.IOnQueryTextListener)mainActivity._searchListener).OnQueryTextSubmit (searchView.Query);
					sortIsRunning = false;
				}
			};

			if (sortMode == MainActivity.SORT_MODE.DUREE) {
				popupView.FindViewById<RadioButton> (telverio.Resource.Id.duree_button).Checked = true;
			}
			popupView.FindViewById<Button> (telverio.Resource.Id.duree_button).Click += (sender, e) => {
				sortMode = MainActivity.SORT_MODE.DUREE;
				if (!sortIsRunning && mainActivity._searchListener != null) {
					sortIsRunning = true;
					((SearchView.IOnQueryTextListener)mainActivity._searchListener).OnQueryTextSubmit (searchView.Query);
					sortIsRunning = false;
				}
			};

			// A tap on the popup background closes it the same way a second ShowSortPopup call
			// does.
			popupView.Click += (sender, e) => {
				sortPopup.Dismiss();
				sortPopup = null;
				mainActivity.FindViewById<widgetImageButtonCustomisable> (telverio.Resource.Id.image_sort).Checked = false;
			};

			sortPopup.ShowAtLocation (root_view, GravityFlags.Center, 0, 0);

			return sortPopup;

		}

		/// <summary>
		/// Rebuilds the activity checkbox grid from the distinct activities of the given walks. A
		/// null or empty list leaves only "Tous" and hides the grid and its label.
		/// </summary>
		public void ConstructTypeActivityFormItem(List<Balade> lb) {
			List<string> l = new List<string> ();

			/* Each balade has a list of activity linked. We obtain the union of the different activity items */
			if (lb != null) {
				foreach (Balade b in lb) {
					if (b.activitiesList != null) {
						foreach (string act in b.activitiesList) {
							// Duplicates are dropped by exact, case-sensitive comparison, keeping
							// first-seen order. For example, activity lists [A, B] and [B, C] give
							// the boxes A, B, C.
							if (!l.Contains (act)) {
								l.Add (act);
							}
						}
					}
				}
			}


			GridLayout advBarActGridView = FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_activite);
			TextView advBarActivity = FindViewById<TextView> (telverio.Resource.Id.typeac);

			if (advBarActGridView != null) {
				// All old boxes are removed before "Tous" is added, so "Tous" is always child 0,
				// which AdvancedCompareBaladeType and UpdateFilter rely on.
				advBarActGridView.RemoveViews (0, advBarActGridView.ChildCount);
				CheckBox tout = new CheckBox (this);
				tout.Click+= (sender, e) => {UpdateFilter(sender);};
				tout.Text = "Tous";
				tout.Checked = true;
				advBarActGridView.AddView (tout);

				if(l.Count > 0) {
					foreach (string s in l) {
						CheckBox cb = new CheckBox (this);
						cb.Text = s;
						cb.Checked = false;
						cb.Click+= (sender, e) => {UpdateFilter(sender);};
						advBarActGridView.AddView (cb);
					}
					advBarActGridView.Visibility = ViewStates.Visible;
					if (advBarActivity != null) {
						advBarActivity.Visibility = ViewStates.Visible;
					}
				} else {
					advBarActGridView.Visibility = ViewStates.Gone;
					if (advBarActivity != null) {
						advBarActivity.Visibility = ViewStates.Gone;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the level grid from the distinct non-null levels of the given walks. When there
		/// are no levels, the grid and its label are hidden and only "Tous" remains.
		/// </summary>
		public void ConstructTypeLevelFormItem(List<Balade> lb) {
			List<string> l = new List<string> ();

			if (lb != null) {
				foreach (Balade b in lb) {
					string level = b.caracteristiques_parcours_niveau;
					// Walks without a level add no box. With "Tous" unchecked they never pass
					// AdvancedCompareBaladeLevel.
					if (level != null && !l.Contains (level)) {
						l.Add (level);

					}
				}
			}
			// Level names are sorted in the current culture's string order. Activities and POI types keep the
			// order in which they first appear.
			l.Sort ();

			GridLayout levelGrid = FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_level);
			TextView levelLabel = FindViewById<TextView> (telverio.Resource.Id.typelv);

			if (levelGrid != null) {
				// Clearing and re-adding the boxes keeps "Tous" at index 0, where the loop below
				// and AdvancedCompareBaladeLevel expect it.
				levelGrid.RemoveViews (0, levelGrid.ChildCount);
				CheckBox tout = new CheckBox (this);
				tout.Text = "Tous";
				tout.Checked = true;
				levelGrid.AddView (tout);

				if(l.Count > 0) {
					foreach (string s in l) {
						CheckBox cb = new CheckBox (this);
						cb.Text = s;
						cb.Checked = false;
						levelGrid.AddView (cb);
					}
					levelGrid.Visibility = ViewStates.Visible;
					if (levelLabel != null) {
						levelLabel.Visibility = ViewStates.Visible;
					}
				} else {
					levelGrid.Visibility = ViewStates.Gone;
					if (levelLabel != null) {
						levelLabel.Visibility = ViewStates.Gone;
					}
				}

				/* Checked boxes handling */
				CheckBox cb_tout = (CheckBox)levelGrid.GetChildAt (0);
				// The level boxes get their Click handlers here, after creation, while the
				// activity boxes are wired as they are created; the POI type boxes get no Click handler.
				if (cb_tout != null) {
					cb_tout.Checked = true;
					for (int i = 1; i < levelGrid.ChildCount; i++) {
						((CheckBox)levelGrid.GetChildAt (i)).Checked = false;
						((CheckBox)levelGrid.GetChildAt (i)).Click+= (sender, e) => {UpdateFilter(sender);};
					}
					cb_tout.Click+= (sender, e) => {UpdateFilter(sender);};
				}
			}
		}

		/// <summary>
		/// Rebuilds the POI type grid from the distinct classification names of the given POIs,
		/// with "Tous" first and checked. POIs without a classification add nothing, and no names
		/// hides the grid and its label.
		/// </summary>
		public void ConstructTypePOIFormItem(List<POI> lp) {
			List<string> l = new List<string> ();

			if (lp != null) {
				foreach (POI poi in lp) {
					if (poi.diffusion_classification != null) {
						string diff_class = poi.diffusion_classification.name;
						// Names are compared exactly and kept in first-seen order, with no
						// sorting, unlike the level grid.
						if (!l.Contains (diff_class)) {
							l.Add (diff_class);
						}
					}
				}
			}

			GridLayout poiTypeGrid = FindViewById<GridLayout> (telverio.Resource.Id.grid_adv_bar_poi_type);
			TextView poiTypeLabel = FindViewById<TextView> (telverio.Resource.Id.typepoi);

			if (poiTypeGrid != null) {
				// Old boxes are removed first, so child 0 is always the new "Tous" box read by
				// AdvancedComparePOIType.
				poiTypeGrid.RemoveViews (0, poiTypeGrid.ChildCount);
				CheckBox tout = new CheckBox (this);
				tout.Text = "Tous";
				tout.Checked = true;
				poiTypeGrid.AddView (tout);

				if(l.Count > 0) {
					foreach (string s in l) {
						CheckBox cb = new CheckBox (this);
						cb.Text = s;
						cb.Checked = false;
						poiTypeGrid.AddView (cb);
					}
					poiTypeGrid.Visibility = ViewStates.Visible;
					if (poiTypeLabel != null) {
						poiTypeLabel.Visibility = ViewStates.Visible;
					}
				} else {
					poiTypeGrid.Visibility = ViewStates.Gone;
					if (poiTypeLabel != null) {
						poiTypeLabel.Visibility = ViewStates.Gone;
					}
				}
			}
		}
	}

}
