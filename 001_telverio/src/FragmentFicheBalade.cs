/*
 * Shows one walk's detail page: its text, characteristics, gallery, sponsor, favourite and
 * offline-tile toggles. It also switches between that page, an osmdroid map and Google 2D or 3D
 * maps, each drawing the GPX track and POIs. SetBalade must store the walk before OnResume, which
 * fills every view through _container and attaches click handlers only while _clicksView differs
 * from the current view. Map fragments report readiness through OnMapReady, and _opening_map_mode
 * decides which setup then runs. A chronometer lives in static fields, so it survives the fragment
 * being recreated: elapsed time is always now minus startedDate, and startedDate moves forward by
 * each pause.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.App;
using Android.Locations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using UrlImageViewHelper;
using System.IO;
using Android.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Analytics;
using Android.Util;
using Com.Galrelio.Android.Library;
using Com.Galrelio.Android.Library.UI;
using Com.Galrelio.Android.Library.Model;
using Org.Json;
using System.Collections;
using Osmdroid;
using Osmdroid.Api;
using Osmdroid.TileProvider;
using Osmdroid.TileProvider.TileSource;
using Osmdroid.TileProvider.Modules;
using Osmdroid.TileProvider.Util;
using Osmdroid.Views;
using Osmdroid.Views.Overlay;
using Osmdroid.Util;
using MapView = Osmdroid.Views.MapView;
using Path = System.IO.Path;


namespace telverio
{
	/// <summary>
	/// Acts as MainActivity's map listener and search callback once resumed, as the gesture
	/// listener of its osmdroid overlays and as the response handler of the ad views it loads.
	/// </summary>
	class FragmentFicheBalade : SBFragment, IOnCompleteMapListener, IClickMapListener, ISearchListener, ItemizedIconOverlay.IOnItemGestureListener, SASAdView.IAdResponseHandler, SearchView.IOnQueryTextListener
	{
		/// <summary>
		/// Set only by SetBalade; nearly every method dereferences it, and OnResume skips all page
		/// set-up while it is null.
		/// </summary>
		Balade _currentBalade;
		/// <summary>
		/// Pack the walk was opened from; SetThumbnailSponsor falls back to its sponsor when the
		/// walk has none.
		/// </summary>
		Pack _fromPack;
		/// <summary>
		/// Null until SetupMap2DIfNeeded reads it from the 2D fragment, and nulled again when
		/// InitMap3DFragment drops that fragment.
		/// </summary>
		GoogleMap _map2D;
		/// <summary>
		/// Fragment hosting the Google 2D map inside frame_map2D; at most one of this and the 3D
		/// fragment exists at a time.
		/// </summary>
		MapFragment2DWithCallBack _map2DFragment;
		MapFragment3DWithCallBack _map3DFragment;
		GoogleMap _map3D;
		/// <summary>
		/// Rebuilt from scratch by every InitMapOSMFragment call and placed in frame_mapOSM.
		/// </summary>
		MapView _OSMMapView;
		/// <summary>
		/// Assigned only on the branch that reads a downloaded tile archive while offline.
		/// </summary>
		MapTileProviderArray mapProvider;
		IResourceProxy resourceProxy;

		/// <summary>
		/// Index picked in the note list; -1 means no pick yet, and OkNoteClicked posts nothing
		/// below zero.
		/// </summary>
		int noteChoiced = -1;
		bool noteVoted = false;

		/// <summary>
		/// Records which kind of fragment was created last, so OnMapReady knows which setup to run
		/// when a map becomes ready.
		/// </summary>
		MapTools.OPENING_MAP_MODE _opening_map_mode = MapTools.OPENING_MAP_MODE.Map2D;
		/// <summary>
		/// Map that AddGpxPolylineToCurrentMap draws on; set by whichever Setup*IfNeeded obtained
		/// its map most recently.
		/// </summary>
		GoogleMap _currentMap = null;
		/// <summary>
		/// Created once and shared by both Google maps; it maps marker ids to the POI to open, or
		/// to null for POIs with no content.
		/// </summary>
		MapTools.MarkerClickListener _markerClickListener = null;
		/// <summary>
		/// Parent passed to OnCreateView; all view lookups search it, so they find this fragment's
		/// views only once the inflated view has been attached under it.
		/// </summary>
		ViewGroup _container;
		/// <summary>
		/// The page view whose buttons have their click handlers: OnResume sets it once they are
		/// attached, so a later resume, or a set-up run again on the same view, attaches none again.
		/// </summary>
		View _clicksView;

		// SAS
		private SASBannerView bannerView;
		/// <summary>
		/// Interstitial and video views are recreated on each OnResume and report to this fragment
		/// like the banner.
		/// </summary>
		private MySASInterstitialView interstitialView;
		private MySASInterstitialView videoView;

		// Custom Overlay pour géo locatiser le pointeur de l'utilisateur :
		CustomMyLocationOverlay mMyLocationOverLay;
		LocationManager locMgr = null;

		const string ERROR_COPYING_GPX_FILE = "__errorCopyingGPXFile__";

		/// <summary>
		/// Blocks a second off-track alert while one is open; both of its buttons clear it again.
		/// </summary>
		bool msgShown = false;
		/// <summary>
		/// Set when the chronometer starts and never shifted by pauses, so the resume dialog's
		/// departure time includes paused time.
		/// </summary>
		public static DateTime departureDate;
		/// <summary>
		/// Base of the displayed elapsed time; every resume after a pause moves it forward by that
		/// pause's length.
		/// </summary>
		public static DateTime startedDate;
		/// <summary>
		/// Moment of the latest pause, read when resuming to compute how long the pause lasted.
		/// </summary>
		public static DateTime pausedDate;
		/// <summary>
		/// Elapsed time frozen when the resume panel's back button is tapped; shown in the resume
		/// dialog and sent by ConnectionLogin.
		/// </summary>
		public static TimeSpan timeSpan;

		/// <summary>
		/// True while the chronometer counts, false while paused or stopped.
		/// </summary>
		public static bool isTimerOn = false;
		/// <summary>
		/// True while a StartTimer loop is alive; guards against two loops and lets OnPause and
		/// OnDestroy end the running one.
		/// </summary>
		public static bool timerFlag = false;
		/// <summary>
		/// Set when a chronometer is started; OnResume uses it to rebuild the running chronometer's
		/// display after the fragment is recreated.
		/// </summary>
		public static bool isBaladeStarted = false;

		/// <summary>
		/// Map the track was last drawn on; null means not yet drawn, and LocationChanged then
		/// tries again.
		/// </summary>
		GoogleMap polyMap;

		/// <summary>
		/// Whether off-track alerts are wanted; the alert's stop button turns it off until
		/// OnStartBalade turns it back on.
		/// </summary>
		bool notifyBalade = true;

		/// <summary>
		/// Cancels the periodic check for a downloading tile archive; TestOffline cancels and
		/// clears it once the file exists.
		/// </summary>
		protected CancellationTokenSource refreshToken;
		/// <summary>
		/// True when the walk's tile archive is present and the offline toggle shows on.
		/// </summary>
		private bool offline_mode;
		/// <summary>
		/// Per-instance flag for off-track monitoring during location updates; cleared by OnPause,
		/// OnDestroy and ResetChrono.
		/// </summary>
		private bool baladeStarted;

		/// <summary>
		/// Called by osmdroid for POI overlay items: SetUpPoisOnMap gives each item its POI's list
		/// index as uid text, e.g. uid "2" opens poisObj[2].
		/// </summary>
		public bool OnItemSingleTapUp(int index, Java.Lang.Object item)
		{
			OverlayItem pItem = item as OverlayItem;
			if (pItem != null && pItem.Uid != null)
			{
				// Int32.Parse throws if the uid is not a number, so every uid given to items with
				// this fragment as listener must be an index.
				int pId = Int32.Parse(pItem.Uid);
				IList<POI> listPois = _currentBalade.poisObj;
				POI p = listPois[pId];
				// POIs without content only get a marker; nothing opens for them.
				if ((p.content != null) && (p.content.Length > 0))
				{
					UIManager.Instance.OnPOISelected(p);
				}
			}
			// The tap counts as handled even when nothing opened, so osmdroid passes it no
			// further.
			return true; // We 'handled' this event.
		}

		/// <summary>
		/// Returning false leaves long presses to the map's other handlers.
		/// </summary>
		public bool OnItemLongPress(int index, Java.Lang.Object item)
		{
			return false;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base call runs before inflation; its return value is not used.
			base.OnCreateView(inflater, container, savedInstanceState);

			// we obtain the view of the fragment to display
			View v = inflater.Inflate(Resource.Layout.FragmentFiche, container, false);

			// Kept for every later FindViewById; the fragment never searches its own View
			// directly.
			_container = container;

			UITools.ChangeFont(Activity, v, MainActivity.HelveticaFont);

			// we return it for displaying
			return v;
		}

		/// <summary>
		/// Only stores references; the page is filled on the next OnResume, so it must be called
		/// before the fragment resumes.
		/// </summary>
		public void SetBalade(Balade b, Pack fromPack)
		{
			_currentBalade = b;
			_fromPack = fromPack;
		}

		/// <summary>
		/// Rebuilds the whole page on each resume in a set order: labels and parameters first, then
		/// buttons, then the text page, gallery, chronometer restore and ads.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			//Ajout alerte pour la note
			VersionManager.Instance.AskForBaladeNoteAsync(_currentBalade);

			MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.SEARCH_MODE);
			// Routes MainActivity's map callbacks here while this page is in front.
			MainActivity.mainActivity.mapListener = this;
			MainActivity.mainActivity.RegisterSearchCallback(this);

			if (_currentBalade != null)
			{
				SetTitle(_currentBalade);

				FillLabels(_currentBalade);

				SetParams(_currentBalade);

				SetUpMapButton();

				SetUpLastMinuteOffersButton();

				IList<Balade.Coord> coordGpx = _currentBalade.coordGpx;
				// Every resume starts on the text page; OnChronoResume below then switches to the
				// 2D map if a chronometer is running.
				GotoFiche();
				SetUpFavouriteButton();

				SetUpShowAssociatedPOIsButton();

				SetUpShowSyrendre();

				SetUpOfflineButton();

				SetUpShowModeCarte();

				CreateGallery(_currentBalade);

				// The static flag survives recreation, so a chronometer started on an earlier
				// instance reappears with the same startedDate.
				if (isBaladeStarted)
					OnChronoResume();

				if (Customisation.UsingSmartAdServer())
				{
					// Loaded in this order: banner, interstitial, video; LoadVideoAd changes the
					// static loading timeout, so only later resumes load the banner and
					// interstitial with 5000 ms.
					LoadBannerAd();
					LoadInterstitialAd();
					LoadVideoAd();
				}

				// Set after every set-up call, so those calls still see the old value and attach
				// their handlers during this pass.
				_clicksView = View;
			}
		}

		/// <summary>
		/// Clearing timerFlag stops the StartTimer loop at its next tick while isTimerOn stays set,
		/// so OnResume can restart the display where it left off.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();

			timerFlag = false;
			baladeStarted = false;
		}

		/// <summary>
		/// Resets every static chronometer field, so the next detail page starts with no
		/// chronometer running.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			timerFlag = false;
			baladeStarted = false;
			isBaladeStarted = false;
			isTimerOn = false;
			startedDate = DateTime.Now;
			pausedDate = DateTime.Now;
			departureDate = DateTime.Now;

			// Bitmaps held by views under the container are recycled here, after the base call.
			UITools.RecyclesBitmaps(_container);

			// Empties the osmdroid view's tile cache, item overlays and path overlays before the
			// overlay list itself is cleared.
			if (_OSMMapView != null)
			{
				_OSMMapView.TileProvider.ClearTileCache();
				foreach (Overlay v in _OSMMapView.Overlays)
				{
					ItemizedIconOverlay itemizedOverlay = v as ItemizedIconOverlay;
					if (itemizedOverlay != null)
					{
						itemizedOverlay.RemoveAllItems();
					}

					PathOverlay pathOverlay = v as PathOverlay;
					if (pathOverlay != null)
					{
						pathOverlay.ClearPath();
					}
				}
				_OSMMapView.Overlay.Clear();
				System.GC.Collect(System.GC.MaxGeneration);
			}
		}

		/// <summary>
		/// Replaces the banner of an earlier resume with a new one, kept invisible until
		/// AdLoadingCompleted reveals it.
		/// </summary>
		public void LoadBannerAd()
		{
			LinearLayout linearLayoutAdBanner = _container.FindViewById<LinearLayout>(Resource.Id.linearLayoutAdBanner);
			int siteId = Customisation.SASSiteId();
			int formatId = Customisation.SASBannerId();
			var pageId = Customisation.SASFichePageId();
			// The banner of an earlier resume is taken off, so the page shows one banner.
			if (bannerView != null)
				linearLayoutAdBanner.RemoveView(bannerView);
			// A new banner view is made on each call; the old one, if any, has already left the
			// layout.
			bannerView = new SASBannerView(this.Activity);
			bannerView.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			// Invisible rather than Gone, so the banner keeps its layout space while loading.
			bannerView.Visibility = Android.Views.ViewStates.Invisible;
			linearLayoutAdBanner.AddView(bannerView);
			// As of SAS 7.2.0, the ad view contains a default loader view that can be set to customize ad loading animation.
			// Since it is optional, the next 2 lines are not mandatory.
			// Create the loader view and set it to the banner. This custom loader view is displayed as ad is loading.
			View loader = new SASRotatingImageLoader(this.Activity);
		   
			// Set the loader on the banner
			bannerView.LoaderView = loader;
			// we ask the banner to load an add
			bannerView.LoadAd(siteId, pageId, formatId, true, "", this);
		}

		/// <summary>
		/// Interstitial and video loads also report here, as all three pass this fragment as
		/// handler; any completion makes the banner visible.
		/// </summary>
		public void AdLoadingCompleted(SASAdElement element)
		{
			Console.WriteLine("Banner loading completed");
			// Post queues the change on the banner view's UI thread.
			if (bannerView != null) bannerView.Post(() => bannerView.Visibility = ViewStates.Visible);
		}

		/// <summary>
		/// Failures are only logged; the banner stays invisible.
		/// </summary>
		public void AdLoadingFailed(Java.Lang.Exception exception)
		{
			Console.WriteLine("Banner loading faild. Exception : " + exception);
		}

		/// <summary>
		/// Builds a new interstitial on every call with the shared site and page ids and the
		/// interstitial format id.
		/// </summary>
		void LoadInterstitialAd()
		{
			//check the same method for banner to have comments on code extract
			int siteId = Customisation.SASSiteId();
			int formatId = Customisation.SASInterstitialId();
			var pageId = Customisation.SASFichePageId();
			interstitialView = new MySASInterstitialView(Activity);
			View loader = new SASRotatingImageLoader(this.Activity);
			//We address loader to interstitialView
			loader.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1)); //white background
			interstitialView.LoaderView = loader;
			interstitialView.LoadAd(siteId, pageId, formatId, true, "", this);
		}

		/// <summary>
		/// DefaultAdLoadingTimeout is static, so the 5000 ms set here also applies to every later
		/// ad load in the app, not only videos.
		/// </summary>
		void LoadVideoAd()
		{
			// we enable logs
			SASAdView.EnableLogging();
			// We give the minimum time for banner ad loading (default value is 10000 ms, fou Videos we imposa 5000ms)
			SASAdView.DefaultAdLoadingTimeout = 5000;
			int siteId = Customisation.SASSiteId();
			int formatId = Customisation.SASVideoLayerId();
			var pageId = Customisation.SASFichePageId();
			videoView = new MySASInterstitialView(Activity);
			View loader = new SASRotatingImageLoader(this.Activity);
			//To addres the loader to the view for video
			loader.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1)); //white background
			videoView.LoaderView = loader;

			videoView.LoadAd(siteId, pageId, formatId, true, "", this);
		}

		/// <summary>
		/// Does nothing while a 2D fragment exists; otherwise sets mode 2D, detaches and disposes
		/// any 3D fragment and adds a new 2D fragment under tag "map".
		/// </summary>
		void InitMap2DFragment()
		{
			if (_map2DFragment == null)
			{
				var ft = FragmentManager.BeginTransaction();
				_opening_map_mode = MapTools.OPENING_MAP_MODE.Map2D;
				_map2DFragment = new MapFragment2DWithCallBack();
				_map2DFragment.mListener = this;
				if (_map3DFragment != null)
				{
					ft.Detach(_map3DFragment);
					_map3DFragment.Dispose();
					_map3DFragment = null;
					_map3D = null;
				}
				ft.Add(Resource.Id.frame_map2D, _map2DFragment, "map");
				// Commit is asynchronous, so _map2D stays null until the fragment calls
				// OnMapReady.
				ft.Commit();
			}
		}

		/// <summary>
		/// Rebuilds the osmdroid view, chooses online or archived tiles, adds the start, track, POI
		/// and user-location overlays, then centres the map; returns true on every path.
		/// </summary>
		bool InitMapOSMFragment()
		{
			bool bCreation = false;

			// Any earlier view is removed from its frame and dropped before a fresh one is made.
			if (_OSMMapView != null)
			{
				_OSMMapView.TileProvider.ClearTileCache();
				var _map_container = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapOSM);
				_map_container.RemoveView(_OSMMapView);
				_OSMMapView = null;
				resourceProxy = null;
				System.GC.Collect(System.GC.MaxGeneration);
			}

			if (_OSMMapView == null)
			{
				// Default provider fetches Mapnik tiles over the network.
				MapTileProviderBasic tileProvider = new MapTileProviderBasic(Activity, TileSourceFactory.Mapnik);

				resourceProxy = new DefaultResourceProxyImpl(Activity);
				// 256 is the tile size in pixels passed to the view.
				_OSMMapView = new MapView(Activity, 256, resourceProxy, tileProvider);

				ViewGroup _map_container = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapOSM);

				//We clear tile Cache, in case of change layer ...
				tileProvider.ClearTileCache();

				_map_container.AddView(_OSMMapView);

				bCreation = true;
			}

			if (_OSMMapView != null)
			{
				// The archive's file name is the last URL segment, e.g. walk id 42 gives "42.zip"
				// in the tiles folder; the same path is rebuilt in switchOffline,
				// UpdateOfflineButton and TestOffline.
				var archiveUrl = "http://maptiles.example/try/ztiles/" + _currentBalade.id + ".zip";
				var archivePath = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES), System.IO.Path.GetFileName(archiveUrl));
				// Archived tiles are used only when the file exists and there is no network; with
				// a connection Mapnik is used even if the archive is present.
				if (File.Exists(archivePath) && !Reachability.HasNetwork(Activity))
				{
					// Tile source named after the walk id, zoom 0 to 16, 256 px PNG tiles.
					var tileSource = new XYTileSource("" + _currentBalade.id, Osmdroid.ResourceProxyString.Mapnik, 0, 16, 256, ".png",
						new string[] { "http://127.0.0.1" });
					var archiveFiles = new IArchiveFile[] { ArchiveFileFactory.GetArchiveFile(new Java.IO.File(archivePath)) };

					var renderer = new SimpleRegisterReceiver(Activity);

					var filearchiveProvider = new MapTileFileArchiveProvider(renderer, tileSource, archiveFiles);
					var downloaderProvider = new MapTileDownloader(TileSourceFactory.Mapnik);

					// Downloader module first, then the archive module.
					mapProvider = new MapTileProviderArray(
							tileSource,
							renderer,
							new MapTileModuleProviderBase[] { downloaderProvider, filearchiveProvider });

					System.Console.WriteLine("min " + mapProvider.MinimumZoomLevel + " max " + mapProvider.MaximumZoomLevel);

					var overlay = new TilesOverlay(mapProvider, Activity);

					mapProvider.SetUseDataConnection(true);
					_OSMMapView.SetTileSource(tileSource);

				}
				else
				{
					_OSMMapView.SetTileSource(TileSourceFactory.Mapnik);
				}
		

				// One-time configuration of a newly created view; the icon, overlays and zoom are
				// set only here.
				if (bCreation)
				{
					_OSMMapView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

					_OSMMapView.SetBuiltInZoomControls(true);

					var mapController = _OSMMapView.Controller;
					// we set the initial zoom
					mapController.SetZoom(15);

					_OSMMapView.SetUseDataConnection(true);

					// bimap icone location :
					var iconFile = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), Resources.GetString(Resource.String.ressourceStartIconName));
					// Start icon is decoded from the shared icon folder, the same file the Google
					// maps use for their start marker.
					Bitmap iconLocation = BitmapFactory.DecodeFile(Path.Combine(iconFile));
					Drawable iconLocationDrawable = new BitmapDrawable(Resources, iconLocation);
					// Start-point overlay at the walk's coordinates, with this fragment as its
					// gesture listener.
					ItemizedOverlay locationOverlay = new ItemizedIconOverlay(new List<OverlayItem> {
						new OverlayItem (Resources.GetString(Resource.String.currentBaladeTitle), string.Empty, new GeoPoint (_currentBalade.latitude, _currentBalade.longitude))
					}, iconLocationDrawable, this, resourceProxy);

					// create a GPX overlay (if any)  
					if (_currentBalade.coordGpx != null)
					{
						// Red track line through the GPX points in file order, stroke 10.
						var pathOverlay = new PathOverlay(Color.Red, Activity);
						foreach (Balade.Coord coord in _currentBalade.coordGpx)
						{
							pathOverlay.AddPoint(new GeoPoint(coord.lat, coord.lon));
						}
						_OSMMapView.Overlays.Add(pathOverlay);
						pathOverlay.Paint.StrokeWidth = 10f;
					}

					_OSMMapView.Overlays.Add(locationOverlay);

					// Passing a null Google map makes SetUpPoisOnMap build only osmdroid overlays.
					SetUpPoisOnMap(null, _OSMMapView);				


					// User-location marker starts at MainActivity's latest position;
					// LocationChanged moves it later.
					mMyLocationOverLay = new CustomMyLocationOverlay(Activity,resourceProxy);

					mMyLocationOverLay.SetLocation(new GeoPoint(MainActivity.mainActivity.latitude(), MainActivity.mainActivity.longitude()));
					_OSMMapView.Overlays.Add(mMyLocationOverLay);

					_OSMMapView.PostInvalidate();
				}

				// recentre la carte
				LatLngBounds region = GetAveragePOILatLngBounds();
				// Centre of the box around the GPX points, or the POIs when there is no track,
				// e.g. points at latitudes 45.0 and 45.2 centre on 45.1; with neither, the walk's
				// start point is used.
				if (region != null)
				{
					var centerPoint = new GeoPoint(region.Center.Latitude, region.Center.Longitude);
					_OSMMapView.Controller.SetCenter(centerPoint);
					_OSMMapView.Controller.SetZoom(15);
				}
				else
				{
					region = GetAverageGPXLatLngBounds();
					if (region == null)
					{
						var latLng = new GeoPoint(_currentBalade.latitude, _currentBalade.longitude);
						_OSMMapView.Controller.SetCenter(latLng);
						_OSMMapView.Controller.SetZoom(15);
					}
				}

			}

			return true;
		}

		 /// <summary>
		 /// Mirror of InitMap2DFragment: does nothing while a 3D fragment exists; otherwise
		 /// detaches the 2D fragment, clears _map2D and adds a 3D fragment under tag "map3D".
		 /// </summary>
		 void InitMap3DFragment()
		{
			if (_map3DFragment == null)
			{
				var ft = FragmentManager.BeginTransaction();
				_map3DFragment = new MapFragment3DWithCallBack();
				_map3DFragment.mListener = this;
				_opening_map_mode = MapTools.OPENING_MAP_MODE.Map3D;
				if (_map2DFragment != null)
				{
					ft.Detach(_map2DFragment);
					_map2DFragment.Dispose();
					_map2DFragment = null;
					_map2D = null;
				}
				ft.Add(Resource.Id.frame_map3D, _map3DFragment, "map3D");
				ft.Commit();
			}
		}

		/// <summary>
		/// Fragment callback once its map is ready; the mode set when the fragment was created
		/// picks the setup to run.
		/// </summary>
		public void OnMapReady()
		{
			if (_opening_map_mode == MapTools.OPENING_MAP_MODE.Map2D)
			{
				SetupMap2DIfNeeded();
			}
			else
			{
				SetupMap3DIfNeeded();
			}
		}

		/// <summary>
		/// Runs its set-up once per map instance: a non-null _map2D skips it, so handlers and
		/// markers are not added twice; if the map is not ready yet, the next call retries.
		/// </summary>
		void SetupMap2DIfNeeded()
		{
			if (_map2DFragment == null)
			{
				return;
			}
			if (_map2D == null)
			{
				_map2D = _map2DFragment.Map; // the map will be already created...
				if (_map2D != null)
				{
					// The my-location button moves the camera to MainActivity's position at zoom
					// 15.
					_map2D.MyLocationButtonClick += delegate
					{
						GoToMyPosition(_map2D);
					};
					_currentMap = _map2D;
					// _currentMap is set before drawing, because AddGpxPolylineToCurrentMap draws on
					// _currentMap, not on the map passed in.
					DrawGPXFileOnMap(_map2D);
					SetUpMap2DCamera(_map2D);
					SetUpPoisOnMap(_map2D);
					_map2D.MyLocationEnabled = true;
					// MainActivity supplies the positions shown as the blue dot.
					_map2D.SetLocationSource(MainActivity.mainActivity);
					// Every position change runs LocationChanged for track redraw and off-track
					// checks.
					_map2D.MyLocationChange += delegate
					{
						LocationChanged(_map2D);
					};

				}
			}
		}

		/// <summary>
		/// Same sequence as the 2D set-up, except SetUpMap3DCamera gives a tilted close view.
		/// </summary>
		void SetupMap3DIfNeeded()
		{
			if (_map3DFragment == null)
			{
				return;
			}

			if (_map3D == null)
			{
				_map3D = _map3DFragment.Map; // the map will be already created...
				if (_map3D != null)
				{
					_map3D.MyLocationButtonClick += delegate
					{
						GoToMyPosition(_map3D);
					};
					_currentMap = _map3D;
					DrawGPXFileOnMap(_map3D);
					// Camera set after the track is drawn and before POI markers are added.
					SetUpMap3DCamera(_map3D);
					SetUpPoisOnMap(_map3D);
					_map3D.MyLocationEnabled = true;
					_map3D.SetLocationSource(MainActivity.mainActivity);
					_map3D.MyLocationChange += delegate
					{
						LocationChanged(_map3D);
					};
				}
			}
		}

		/// <summary>
		/// On each position change, draws the track if it is still missing, checks whether the user
		/// is off the walk, and moves the osmdroid user marker.
		/// </summary>
		void LocationChanged(GoogleMap map)
		{
			// Retries the track until polyMap is set, e.g. when the first draw ran before any GPX
			// data existed.
			if ((_currentBalade.coordGpx != null) && (_currentMap != null) && (polyMap == null))
			{
				DrawGPXFileOnMap(_currentMap);
			}

			// Off-track check runs only while monitoring is on, alerts are wanted and a track
			// exists.
			if (baladeStarted && notifyBalade && _currentBalade.coordGpx != null)
			{
				Boolean isOnBalade = false;
				foreach (Balade.Coord coord in _currentBalade.coordGpx)
				{
					// DistanceBetween writes metres into distance[0]; the other slots hold
					// bearings not used here.
					float[] distance = new float[3];
					Location.DistanceBetween(MainActivity.mainActivity.latitude(), MainActivity.mainActivity.longitude(), coord.lat, coord.lon, distance);
					// Being within 100 m of any single track point counts as on the walk, e.g.
					// nearest point 150 m away raises the alert, 80 m does not.
					if (distance[0] < 100)
					{
						isOnBalade = true;
					}
				}

				// With msgShown set, later position changes add no alert until a button is
				// pressed.
				if (!isOnBalade && msgShown == false)
				{
					Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity);
					dialog.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
					dialog.SetTitle(GetString(Resource.String.alert));
					dialog.SetMessage(GetString(Resource.String.fichePasDepuisSixCentMettres));
					dialog.SetPositiveButton("OK", OkNearClicked);
					dialog.SetNegativeButton(GetString(Resource.String.Stop), StopNearClicked);
					Android.App.AlertDialog alert = dialog.Create();
					msgShown = true;
					alert.Show();
				}
			}

			// move custom overlay pointer :
			if (mMyLocationOverLay != null && MainActivity.LastLocation != null)
			{
				// Moves the osmdroid marker only once MainActivity has a known location.
				mMyLocationOverLay.SetLocation(new GeoPoint(MainActivity.mainActivity.latitude(), MainActivity.mainActivity.longitude()));
			}
		}

		/// <summary>
		/// OK keeps monitoring on, so the alert can come back on a later position change.
		/// </summary>
		void OkNearClicked(object sender, Android.Content.DialogClickEventArgs e)
		{
			msgShown = false;
			baladeStarted = true;
		}

		/// <summary>
		/// Stop turns off alerts but leaves monitoring flags as they are.
		/// </summary>
		void StopNearClicked(object sender, Android.Content.DialogClickEventArgs e)
		{
			msgShown = false;
			notifyBalade = false;
		}

		/// <summary>
		/// Jumps the camera, with no animation, to MainActivity's position at zoom 15.
		/// </summary>
		void GoToMyPosition(GoogleMap map)
		{
			float zoom = 15.0f;
			CameraUpdate newLocation = CameraUpdateFactory.NewLatLngZoom(new LatLng(MainActivity.mainActivity.latitude(), MainActivity.mainActivity.longitude()), zoom);
			map.MoveCamera(newLocation);
		}

		/// <summary>
		/// Rebuilds a running chronometer's display on a recreated page: opens the 2D map, shows
		/// the resume panel and marks start as pressed.
		/// </summary>
		public void OnChronoResume()
		{
			On2DMapClicked(true);
			LinearLayout resumeLayout = _container.FindViewById<LinearLayout>(Resource.Id.layoutResume);
			resumeLayout.Visibility = ViewStates.Visible;
			var button = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_balade_start_imageButton);
			button.Checked = true;
			var label = _container.FindViewById<TextView>(Resource.Id.fragment_resume_chrono);
			label.Text = "--:--:--";
			// The stop button is checked while paused and unchecked while counting; ResetChrono
			// and KeepChronoRun keep the same meaning.
			var buttonChrono = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_stop);
			if (!isTimerOn)
				buttonChrono.Checked = true;
			else
				buttonChrono.Checked = false;
			// While paused, StartTimer's loop never runs and the label keeps the "--:--:--"
			// placeholder.
			StartTimer();
		}

		/// <summary>
		/// async void on the UI context: returns at once if a loop exists, otherwise ticks every
		/// 500 ms until isTimerOn or timerFlag is cleared or the label lookup throws.
		/// </summary>
		async void StartTimer()
		{
			if (timerFlag)
				return;

			timerFlag = true;


			while (isTimerOn && timerFlag)
			{
				await Task.Delay(500);
				// Pauses do not count, because startedDate was shifted by their length, e.g.
				// started 10:00:00, paused 2 minutes, now 10:05:30 shows 00:03:30.
				TimeSpan span = DateTime.Now - startedDate;
				string dateStr = FormatTimeSpan(span);
				try
				{
					// Lookups go through _container; an exception here ends the loop.
					var chrono = _container.FindViewById<TextView>(Resource.Id.fragment_resume_chrono);
					chrono.Text = dateStr;
				}
				catch (Exception e)
				{
					Console.WriteLine("Exception : " + e);
					return;
				}

			}

			timerFlag = false;

		}

		void RefreshTextView(TextView textView)
		{
			try
			{
				if (textView != null && isTimerOn)
				{
					TimeSpan span = DateTime.Now - startedDate;
					string dateStr = FormatTimeSpan(span);
					textView.Text = dateStr;
				}

			}
			catch (Exception e)
			{
				Console.WriteLine("Exception : " + e);
			}
		}

		/// <summary>
		/// Login dialog for posting the time: OK sends it, cancel goes back to the resume summary.
		/// </summary>
		void ShowConnectionAlert()
		{
			View view = Activity.LayoutInflater.Inflate(Resource.Layout.DialogConnection, null);

			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
			builder.SetView(view);
			builder.SetPositiveButton("Ok", ConnectionLogin);
			builder.SetNegativeButton(GetString(Resource.String.cancel), ShowBackResumeAlert);
			Android.App.AlertDialog alert = builder.Create();
			alert.Show();

			// The login field is found only after Show, once the dialog content exists.
			EditText login = (EditText)view.FindViewById(Resource.Id.login);
			login.RequestFocus();
		}

		void ShowBackResumeAlert(object sender, DialogClickEventArgs args)
		{
			ShowResumeAlert();
		}

		/// <summary>
		/// Reads both fields from the dialog that raised the click and posts the frozen timeSpan
		/// with the walk.
		/// </summary>
		void ConnectionLogin(object sender, DialogClickEventArgs args)
		{
			var dialog = (Android.App.AlertDialog)sender;
			EditText login = (EditText)dialog.FindViewById(Resource.Id.login);
			EditText password = (EditText)dialog.FindViewById(Resource.Id.password);

			if (login != null || password != null)
			{
				string loginText = login.Text;
				string passwordText = password.Text;
				ChronoWebService app = new ChronoWebService();

				app.PostChronoTime(loginText, passwordText, timeSpan, _currentBalade);
			}
		}

		/// <summary>
		/// Summary dialog after the back button: shows the walk title, today's date, time since
		/// departure and the frozen time, with buttons to resume, reset or share.
		/// </summary>
		void ShowResumeAlert()
		{
			// Checked marks the chronometer as paused while the dialog is open.
			var button = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_stop);
			button.Checked = true;

			View view = Activity.LayoutInflater.Inflate(Resource.Layout.DialogChronoResume, null);

			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
			builder.SetView(view);

			// Created before its buttons are wired, so each handler can dismiss it before acting.
			Android.App.AlertDialog resumeAlert = builder.Create();

			TextView title = view.FindViewById<TextView>(Resource.Id.fragment_resume_title);
			title.Text = _currentBalade.title;
			TextView content = view.FindViewById<TextView>(Resource.Id.fragment_resume_content);
			DateTime now = DateTime.Now;
			TimeSpan span = now - departureDate;
			// Date is day/month/year, e.g. day 5 of month 3 shows "05/03/" then the year; the
			// departure time keeps counting through pauses.
			string text = FormatDateTime(now) + "\n" + Resources.GetString(Resource.String.Departure) + ": " + FormatTimeSpan(span) + "\n" + Resources.GetString(Resource.String.Distance) + ": " + FormatTimeSpan(timeSpan);
			content.Text = text;

			Button cancel = view.FindViewById<Button>(Resource.Id.backButton);
			if (cancel != null)
			{
				cancel.Click += delegate
				{
					Console.WriteLine("Chrono Resume Cancel Button Clicked");
					resumeAlert.Dismiss();
					KeepChronoRun();
				};
			}

			Button reset = view.FindViewById<Button>(Resource.Id.resetButton);
			if (reset != null)
			{
				reset.Click += delegate
				{
					Console.WriteLine("Chrono Resume Reset Button Clicked");
					resumeAlert.Dismiss();
					ResetChrono();
				};
			}

			Button share = view.FindViewById<Button>(Resource.Id.shareButton);
			if (share != null)
			{
				share.Click += delegate
				{
					Console.WriteLine("Chrono Resume Share Button Clicked");
					resumeAlert.Dismiss();
					ShowConnectionAlert();
				};
			}
			resumeAlert.Show();
		}

		/// <summary>
		/// Resumes after the summary dialog, moving startedDate forward by the time paused so the
		/// display continues where it stopped.
		/// </summary>
		void KeepChronoRun()
		{
			var button = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_stop);
			button.Checked = false;

			isTimerOn = true;
			// E.g. paused 3 minutes ago: startedDate moves 3 minutes later, hiding those minutes
			// from the count.
			TimeSpan timePaused = DateTime.Now - pausedDate;
			startedDate = startedDate.Add(timePaused);
			StartTimer();
		}

		/// <summary>
		/// Ends the chronometer: restores the alert flag, clears the started flags, zeroes the
		/// label, hides the panel and resets the start and stop buttons.
		/// </summary>
		void ResetChrono()
		{
			// Trace: monitoring on gives notifyBalade false, monitoring off gives true, read
			// before baladeStarted is cleared.
			notifyBalade = !baladeStarted;
			baladeStarted = false;
			isBaladeStarted = false;

			var label = _container.FindViewById<TextView>(Resource.Id.fragment_resume_chrono);
			label.Text = "00:00:00";

			LinearLayout resumeLayout = _container.FindViewById<LinearLayout>(Resource.Id.layoutResume);
			resumeLayout.Visibility = ViewStates.Gone;

			var button = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_balade_start_imageButton);
			button.Checked = false;

			var buttonChrono = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_stop);
			buttonChrono.Checked = true;
		}

		/// <summary>
		/// Chronometer start from the start dialog: shows a warning, shows the resume panel, marks
		/// it running and sets both start times to now.
		/// </summary>
		void StartChronoBalade(object sender, DialogClickEventArgs e)
		{
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity);
			Android.App.AlertDialog alert = dialog.Create();
			alert.SetMessage(GetString(Resource.String.warningBaladeListe));
			alert.SetButton("Ok ", delegate (object s, DialogClickEventArgs ev) { return; });
			alert.Show();

			LinearLayout resumeLayout = _container.FindViewById<LinearLayout>(Resource.Id.layoutResume);
			resumeLayout.Visibility = ViewStates.Visible;

			// Both flags must be set before StartTimer, whose loop runs only while isTimerOn is
			// true.
			isTimerOn = true;
			isBaladeStarted = true;

			startedDate = DateTime.Now;
			departureDate = DateTime.Now;
			StartTimer();
		}

		/// <summary>
		/// Pads each part to two digits from the Hours, Minutes and Seconds components, so days are
		/// dropped, e.g. 25 h 3 min 7 s gives "01:03:07".
		/// </summary>
		string FormatTimeSpan(TimeSpan span)
		{
			string hourStr = "" + span.Hours;
			if (span.Hours < 10)
			{
				hourStr = "0" + span.Hours;
			}
			string minStr = "" + span.Minutes;
			if (span.Minutes < 10)
			{
				minStr = "0" + span.Minutes;
			}
			string secStr = "" + span.Seconds;
			if (span.Seconds < 10)
			{
				secStr = "0" + span.Seconds;
			}
			return hourStr + ":" + minStr + ":" + secStr;
		}

		/// <summary>
		/// Pads day and month to two digits, e.g. day 5 and month 11 give "05/11/".
		/// </summary>
		string FormatDateTime(DateTime date)
		{
			string dayStr = "" + date.Day;
			if (date.Day < 10)
			{
				dayStr = "0" + date.Day;
			}
			string monthStr = "" + date.Month;
			if (date.Month < 10)
			{
				monthStr = "0" + date.Month;
			}
			string yearStr = "" + date.Year;
			if (date.Year < 10)
			{
				yearStr = "0" + date.Year;
			}
			return dayStr + "/" + monthStr + "/" + yearStr;
		}

		/// <summary>
		/// A null map does nothing; otherwise clears polyMap and draws on _currentMap, so the
		/// parameter only decides whether drawing happens.
		/// </summary>
		void DrawGPXFileOnMap(GoogleMap _map)
		{
			if (_map != null)
			{
				// create a GPX overlay (if any)  
				IList<Balade.Coord> coord = _currentBalade.coordGpx;
				// display the map in the right view (map2D, map3D):
				polyMap = null;
				// Each call adds a new polyline; earlier ones stay on the map.
				AddGpxPolylineToCurrentMap();
			}
		}

		/// <summary>
		/// Builds a red, 10 px polyline through every GPX point in order; without GPX data nothing
		/// is drawn and polyMap stays null.
		/// </summary>
		void AddGpxPolylineToCurrentMap()
		{
			// create a GPX overlay (if any)  
			if (_currentBalade.coordGpx != null)
			{
				PolylineOptions poly = new PolylineOptions();
				poly.InvokeColor(Color.Red);
				poly.InvokeWidth(10);

				foreach (Balade.Coord c in _currentBalade.coordGpx)
				{
					poly.Add(new LatLng(c.lat, c.lon));
				}

				// ready to display the balade
				_currentMap.AddPolyline(poly);
				// Marks the track as drawn, which stops LocationChanged from drawing it again.
				polyMap = _currentMap;
			}
		}

		/// <summary>
		/// Adds the start marker, then fits the camera to the track or POI box across the screen
		/// width and the height minus 50 px, e.g. 1080x1920 gives 1080x1870.
		/// </summary>
		void SetUpMap2DCamera(GoogleMap _map)
		{
			String title = GetString(Resource.String.currentBaladeTitle);
			LatLng startPoint = new LatLng(_currentBalade.latitude, _currentBalade.longitude);
			MarkerOptions marker = new MarkerOptions();
			marker.SetPosition(startPoint);
			marker.SetTitle(title);
			marker.InvokeIcon(BitmapDescriptorFactory.FromPath(Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), Resources.GetString(Resource.String.ressourceStartIconName))));

			// add the marker on the map
			_map.AddMarker(marker);

			// We center the balade on the map
			LatLngBounds region = GetAveragePOILatLngBounds();
			if (region != null)
			{
				DisplayMetrics metrics = MainActivity.mainActivity.Resources.DisplayMetrics;

				// Padding is 0, so the outermost points sit at the edges of that area.
				var cu = CameraUpdateFactory.NewLatLngBounds(region, metrics.WidthPixels, metrics.HeightPixels - 50, 0);
				_map.MoveCamera(cu);
			}
			else
			{
				var cu = CameraUpdateFactory.NewLatLngZoom(startPoint, 15);
				Console.WriteLine("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< startPoint : " + startPoint.Latitude + " , "+startPoint.Longitude);
				_map.MoveCamera(cu);
			}
		}

		/// <summary>
		/// Builds a bounding box from the GPX points when any exist, else from POIs; returns null
		/// when nothing was included.
		/// </summary>
		LatLngBounds GetAveragePOILatLngBounds()
		{
			LatLngBounds.Builder region = new LatLngBounds.Builder();
			IList<POI> pois = _currentBalade.poisObj;
			bool isReady = false;
			// When the track has points, POIs are not added to the box at all.
			if (_currentBalade.coordGpx != null && _currentBalade.coordGpx.Count > 0)
			{
				isReady = true;
				foreach (Balade.Coord coord in _currentBalade.coordGpx)
				{
					region.Include(new LatLng(coord.lat, coord.lon));
				}
			}
			else
			{
				foreach (POI poi in pois)
				{
					// POIs with a zero latitude or longitude are skipped, so a POI at 0,0 does not
					// stretch the box.
					if (poi.lat != 0 && poi.lon != 0)
					{
						region.Include(new LatLng(poi.lat, poi.lon));
						isReady = true;
					}
				}
			}

			// LatLngBounds.Builder cannot build a box with no points, so isReady records that at
			// least one was added.
			if (isReady)
			{
				return region.Build(); // for format the two bounds of the gpx file
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Box of the GPX points only; null when there is no track or it is empty.
		/// </summary>
		LatLngBounds GetAverageGPXLatLngBounds()
		{
			if (_currentBalade.coordGpx != null && _currentBalade.coordGpx.Count > 0)
			{
				LatLngBounds.Builder region = new LatLngBounds.Builder();
				foreach (Balade.Coord coord in _currentBalade.coordGpx)
				{
					region.Include(new LatLng(coord.lat, coord.lon));
				}
				return region.Build();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Adds POIs to a Google map, an osmdroid view, or both when both are given, keeping POI
		/// list order for both.
		/// </summary>
		void SetUpPoisOnMap(GoogleMap _map, MapView _osmMap = null)
		{
			IList<POI> pois = _currentBalade.poisObj;

			// One listener is reused across maps and calls; its marker table keeps growing with
			// each map set up.
			if (_map != null && _markerClickListener == null)
			{
				_markerClickListener = new MapTools.MarkerClickListener();
			}

			// Counter shared by the uid and overlay index, so it must track poisObj order exactly
			// for OnItemSingleTapUp.
			int i = 0; // for osm
			// we observe the events on this markers
			foreach (POI p in pois)
			{
				if (_map != null)
				{
					LatLng pos = new LatLng(p.lat, p.lon);
					MarkerOptions marker = new MarkerOptions();
					marker.SetPosition(pos);
					marker.SetTitle(p.title);
					if ((p.content != null) && (p.content.Length > 0))
					{
						marker.SetSnippet("Ouvrir la fiche");
					}
					if (p.GetIconPath() != null)
					{
						marker.InvokeIcon(BitmapDescriptorFactory.FromPath(p.GetIconPath()));
					}
					else
					{
						// 210 is the hue of the default marker when the POI has no icon file.
						marker.InvokeIcon(BitmapDescriptorFactory.DefaultMarker(210.0f));
					}

					Marker _markerInstance = _map.AddMarker(marker);
					if ((p.content != null) && (p.content.Length > 0))
					{
						// An existing entry for the same marker id is removed first, so Add never
						// meets a key that is already present.
						if (_markerClickListener.markers.ContainsKey(_markerInstance.Id))
						{
							_markerClickListener.markers.Remove(_markerInstance.Id);
						}
						_markerClickListener.markers.Add(_markerInstance.Id, p);
					}
					else
					{
						if (_markerClickListener.markers.ContainsKey(_markerInstance.Id))
						{
							_markerClickListener.markers.Remove(_markerInstance.Id);
						}
						_markerClickListener.markers.Add(_markerInstance.Id, null);
					}
				}

				// One overlay per POI: the uid is the index, the snippet appears only for POIs
				// with content, and the icon falls back to the start icon.
				if (_osmMap != null)
				{
					// create an overlayItem to display only a marker
					var poiOverlayItem = new OverlayItem("" + i, p.title, ((p.content != null) && (p.content.Length > 0)) ? "Ouvrir la fiche" : string.Empty, new GeoPoint(p.lat, p.lon));
					// we can create a real icon !!
					Drawable marker = null;
					// if the balade icon is avaible, we use it :
					if (p.GetIconPath() != null)
					{
						Bitmap iconPOI = BitmapFactory.DecodeFile(p.GetIconPath());
						marker = new BitmapDrawable(Resources, iconPOI);
					}
					if (marker == null)
					{
						// Fallback drawable made from the start icon's file path.
						marker = new BitmapDrawable(Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), Resources.GetString(Resource.String.ressourceStartIconName)));
					}

					// create the pois overlay
					var poisOverlay = new MyItemizedOverlayWithFocus(
									new List<OverlayItem> {
										poiOverlayItem
									}, marker, marker, Android.Graphics.Color.White.ToArgb(), this, resourceProxy);
					poisOverlay.SetFocusedItem(0);
					// Inserted at positions 0 to n-1, ahead of the track and start overlays added
					// earlier in InitMapOSMFragment.
					_osmMap.OverlayManager.Add(i, poisOverlay);

				}

				i++;
			}


			if (_map != null)
			{
				// Activity must implement OnItemSelectedListener or this cast throws.
				_markerClickListener.SetItemSelectedListener((OnItemSelectedListener)Activity);
				_map.SetOnInfoWindowClickListener(_markerClickListener);
			}
		}

		/// <summary>
		/// Adds the start marker and animates to a fixed view over it: zoom 18, bearing 155, tilt
		/// 65, with no fitting to the track.
		/// </summary>
		void SetUpMap3DCamera(GoogleMap _map)
		{
			String title = GetString(Resource.String.currentBaladeTitle);
			LatLng startPoint = new LatLng(_currentBalade.latitude, _currentBalade.longitude);
			MarkerOptions marker = new MarkerOptions();
			marker.SetPosition(startPoint);
			marker.SetTitle(title);
			marker.InvokeIcon(BitmapDescriptorFactory.FromPath(Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), Resources.GetString(Resource.String.ressourceStartIconName))));

			// add the marker on the map
			_map.AddMarker(marker);
				
			CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
			builder.Target(startPoint);
			builder.Zoom(18);
			builder.Bearing(155);
			builder.Tilt(65);
			CameraPosition cameraPosition = builder.Build();
			// AnimateCamera provides a smooth transition
			_map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
		}

		/// <summary>
		/// Shows the offers row only when the walk has an offers link; otherwise it is Invisible
		/// and keeps its space.
		/// </summary>
		void SetUpLastMinuteOffersButton()
		{
			var groupButton = (RelativeLayout)_container.FindViewById(Resource.Id.fragment_page_fiche_digirando_layout);

			if (groupButton != null)
			{
				if (String.IsNullOrEmpty(_currentBalade.informations_pratiques_internet))
				{
					groupButton.Visibility = ViewStates.Invisible;
				}
				else
				{
					var linktitle = (TextView)_container.FindViewById(Resource.Id.fragment_page_fiche_digirando_button);
					if (linktitle != null)
					{
						linktitle.Text = "Découvrez les offres de dernière minute : " + _currentBalade.informations_pratiques_internet;
					}
					groupButton.Visibility = ViewStates.Visible;
					// Remove then add leaves exactly one handler however many times the page
					// resumes, without relying on _clicksView.
					groupButton.Click -= onLastMinuteOffersButtonClicked;
					groupButton.Click += onLastMinuteOffersButtonClicked;

				}
			}
		}

		/// <summary>
		/// Opens the offers link in whatever app handles ACTION_VIEW for that URI.
		/// </summary>
		void onLastMinuteOffersButtonClicked(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(_currentBalade.informations_pratiques_internet))
			{
				var link = _currentBalade.informations_pratiques_internet;
				var uri = Android.Net.Uri.Parse(link);
				var intent = new Intent(Intent.ActionView, uri);
				StartActivity(intent);
			}
		}

		/// <summary>
		/// Shows the favourite or not-favourite image and attaches the matching confirm handler,
		/// read from IsOneOfMyFavourite on each call.
		/// </summary>
		void SetUpFavouriteButton()
		{
			var groupButton = (ImageButton)_container.FindViewById(Resource.Id.fragment_page_fiche_top_fav_imagebutton);
			if (groupButton != null)
			{
				groupButton.SetBackgroundColor(new Android.Graphics.Color(0, 0, 0, 0));
				if (_currentBalade.IsOneOfMyFavourite)
				{
					UITools.SetImage(groupButton, GetString(Resource.String.ressourceFavouriteImage));
					// The opposite handler is removed by the OK handlers before this runs again,
					// so one handler stays attached after each switch.
					groupButton.Click -= RemoveFromFavourite;
					groupButton.Click += RemoveFromFavourite;
				} else  // else we can add it to favorites
				{
					UITools.SetImage(groupButton, GetString(Resource.String.ressourceNotFavouriteImage));
					groupButton.Click -= AddToFavourite;
					groupButton.Click += AddToFavourite;
				}
			}
		}


		/// <summary>
		/// Opens the comment page through the activity; a failed cast is rethrown with the
		/// activity's name.
		/// </summary>
		void OpenNotePopup()
		{
			Console.WriteLine("Open note !");
			FragmentComment.OnCommentSelectedListener listener = null;
			// InvalidCastException derives from SystemException, so a failed cast lands in this
			// catch.
			try
			{
				listener = (FragmentComment.OnCommentSelectedListener)Activity;
			}
			catch (SystemException e)
			{
				throw new SystemException(Activity.ToString() + " must implement OnIllustrationSelectedListener " + e.ToString());
			}
			listener.OpenCommentFragment( _currentBalade);
		}

		/// <summary>
		/// Posts a note only if MultiListClicked recorded a pick since the last OK or cancel; both
		/// clear noteVoted afterwards.
		/// </summary>
		void OkNoteClicked(object sender, Android.Content.DialogClickEventArgs e)
		{
			if (noteVoted && noteChoiced >= 0)
			{
				VersionManager.Instance.PostNoteForBaladeAsync(_currentBalade, noteChoiced);
			}
			noteVoted = false;
		}

		void CancelNoteClicked(object sender, Android.Content.DialogClickEventArgs e)
		{
			noteVoted = false;
		}

		/// <summary>
		/// Which is the position of the tapped entry in the list.
		/// </summary>
		void MultiListClicked(object sender, Android.Content.DialogMultiChoiceClickEventArgs e)
		{
			noteChoiced = e.Which;
			noteVoted = true;
		}

		/// <summary>
		/// Confirmation dialog; yes adds the walk, no does nothing.
		/// </summary>
		void AddToFavourite(object sender, EventArgs args)
		{
			// We retrieve the view
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity);
			dialog.SetTitle(GetString(Resource.String.favoritesTitle));
			dialog.SetMessage(GetString(Resource.String.addBaladeToFavorites));
			dialog.SetPositiveButton(GetString(Resource.String.yes), OkAddFavClicked);
			dialog.SetNegativeButton(GetString(Resource.String.no), CancelClicked);
			Android.App.AlertDialog alert = dialog.Create();
			alert.Show();
		}

		void OkAddFavClicked(object sender, Android.Content.DialogClickEventArgs e)
		{
			var groupButton = (ImageButton)_container.FindViewById(Resource.Id.fragment_page_fiche_top_fav_imagebutton);
			// Detaching here keeps the add handler from staying beside the remove handler that
			// SetUpFavouriteButton attaches next.
			groupButton.Click -= AddToFavourite;
			DatabaseManager.Instance.AddBaladeToFavourites(_currentBalade);

			// Sends a UI event labelled with short and second title, as the other analytics calls
			// here do.
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
			tracker.Send(new HitBuilders.EventBuilder()
				.SetCategory("UI")
				.SetAction("Balade To Favourite")
				.SetLabel(_currentBalade.shortTitle + " " + _currentBalade.secondTitle)
				.Build()
			);

			// we change the content to display the other button
			SetUpFavouriteButton();
		}

		void CancelClicked(object sender, DialogClickEventArgs e)
		{
			// nothing special to do...
		}
		/// <summary>
		/// Declining the chronometer resets its display and flags.
		/// </summary>
		void StartCancelClicked(object sender, DialogClickEventArgs e)
		{
			ResetChrono();
		}

		/// <summary>
		/// Confirmation dialog; yes removes the walk from favourites.
		/// </summary>
		void RemoveFromFavourite(object sender, EventArgs args)
		{
			// We retrieve the view
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity);
			dialog.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			dialog.SetMessage(GetString(Resource.String.removeBalandeToFavorites));
			dialog.SetPositiveButton(GetString(Resource.String.yes), OkRemFavClicked);
			dialog.SetNegativeButton(GetString(Resource.String.no), CancelClicked);
			Android.App.AlertDialog alert = dialog.Create();
			alert.Show();
		}

		void OkRemFavClicked(object sender, Android.Content.DialogClickEventArgs e)
		{
			var groupButton = (ImageButton)_container.FindViewById(Resource.Id.fragment_page_fiche_top_fav_imagebutton);
			groupButton.Click -= RemoveFromFavourite;
			DatabaseManager.Instance.RemoveBaladeFromFavourites(_currentBalade);

			GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
			tracker.Send(new HitBuilders.EventBuilder()
				.SetCategory("UI")
				.SetAction("Remove Balade To Favourite")
				.SetLabel(_currentBalade.shortTitle + " " + _currentBalade.secondTitle)
				.Build()
			);

			// we change the content to display the other button
			SetUpFavouriteButton();
		}

		/// <summary>
		/// Hides the POI row when the walk has no POIs; the row and its image both open the POI
		/// list through the activity.
		/// </summary>
		void SetUpShowAssociatedPOIsButton()
		{
			var groupButton = _container.FindViewById<ViewGroup>(Resource.Id.fragment_page_fiche_poi_rectangle);
			if (groupButton != null)
			{
				if (_currentBalade.poisObj.Count == 0)
					groupButton.Visibility = ViewStates.Gone;
				else
					groupButton.Visibility = ViewStates.Visible;
			}

			var imageButton = _container.FindViewById<ImageButton>(Resource.Id.fragment_page_fiche_poi_imagebutton);
			if (imageButton != null && _clicksView != View)
			{
				imageButton.Click += (a, b) =>
				{
					try
					{
						var listener = (OnItemSelectedListener)Activity;
						// The list opened is built from pois, while the map markers come from
						// poisObj.
						listener.OpenListOfPOIs(_currentBalade.pois);
					} catch (Exception e)
					{
						// Only the message survives; the original exception type and stack are
						// lost.
						throw new Exception(e.Message);
					}
				};
			}

			if (groupButton != null && _clicksView != View)
			{
				groupButton.Click += (a, b) =>
				{
					try
					{
						var listener = (OnItemSelectedListener)Activity;
						listener.OpenListOfPOIs(_currentBalade.pois);
					}
					catch (Exception e)
					{
						throw new Exception(e.Message);
					}
				};
			}
		}

		/// <summary>
		/// Directions row shown only when latitude and longitude are both non-zero; the row and its
		/// image both call GoToBalade.
		/// </summary>
		void SetUpShowSyrendre()
		{
			var groupButton = _container.FindViewById<ViewGroup>(Resource.Id.fragment_page_fiche_syrendre_rectangle);
			if (groupButton != null)
			{
				if (_currentBalade.latitude!=0 && _currentBalade.longitude!=0)
					groupButton.Visibility = ViewStates.Visible;
				else
					groupButton.Visibility = ViewStates.Gone;
			}

			var imageButton = _container.FindViewById<ImageButton>(Resource.Id.fragment_page_fiche_syrendre_imagebutton);
			if (imageButton != null && _clicksView != View)
			{
				imageButton.Click += (a, b) =>
				{
					GoToBalade();
				};
			}

			if (groupButton != null && _clicksView != View)
			{
				groupButton.Click += (a, b) =>
				{
					GoToBalade();
				};
			}
		}


		/// <summary>
		/// Map row always shown; it and its image open the 2D map page.
		/// </summary>
		void SetUpShowModeCarte()
		{
			var groupButton = _container.FindViewById<ViewGroup>(Resource.Id.fragment_page_fiche_mode_carte_rectangle);
			if (groupButton != null)
			{
				groupButton.Visibility = ViewStates.Visible;
			}

			var imageButton = _container.FindViewById<ImageButton>(Resource.Id.fragment_page_fiche_mode_carte_imagebutton);
			if (imageButton != null && _clicksView != View)
			{
				imageButton.Click += (a, b) =>
				{
					GotoMap2D();
				};
			}

			if (groupButton != null && _clicksView != View)
			{
				groupButton.Click += (a, b) =>
				{
					GotoMap2D();
				};
			}
		}

		/// <summary>
		/// Shows the offline row, syncs the toggle with the archive on each call and attaches its
		/// click handler once.
		/// </summary>
		void SetUpOfflineButton()
		{
			var groupButton = _container.FindViewById<ViewGroup>(Resource.Id.fragment_page_fiche_offline_layout);
			if (groupButton != null)
			{
				groupButton.Visibility = ViewStates.Visible;
			}

			var toggleButton = _container.FindViewById<ToggleButton>(Resource.Id.fragment_page_fiche_offline_toggle);
			if (toggleButton != null)
			{

				// Runs before the handler is attached, so it reads the toggle's state before any
				// click this pass.
				UpdateOfflineButton();

				if (_clicksView != View)
				{
					toggleButton.Click += (a, b) =>
					{
						switchOffline();
					};
				}
			}
		}

		/// <summary>
		/// When offline mode is on, a click deletes the archive and turns it off; otherwise the
		/// click's new checked state decides, in UpdateOfflineButton, whether to download.
		/// </summary>
		void switchOffline()
		{
			var toggleButton = _container.FindViewById<ToggleButton>(Resource.Id.fragment_page_fiche_offline_toggle);
			if (toggleButton != null)
			{
				// offline_mode, not the toggle, decides, because the click has already flipped the
				// toggle's checked state.
				if (offline_mode)
				{
					var archiveUrl = "http://maptiles.example/try/ztiles/" + _currentBalade.id + ".zip";
					var archivePath = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES), System.IO.Path.GetFileName(archiveUrl));
					if (File.Exists(archivePath))
					{
						File.Delete(archivePath);
					}
					offline_mode = false;
					toggleButton.Checked = false;
				}
				else
				{
					UpdateOfflineButton();
				}
			}
		}

		/// <summary>
		/// Maps the toggle state and archive presence to offline_mode and the toggle's look, and
		/// queues the archive download when needed.
		/// </summary>
		void UpdateOfflineButton()
		{
			var toggleButton = _container.FindViewById<ToggleButton>(Resource.Id.fragment_page_fiche_offline_toggle);
			if (toggleButton != null)
			{
				if (toggleButton.Checked)
				{
					var archiveUrl = "http://maptiles.example/try/ztiles/" + _currentBalade.id + ".zip";
					var archivePath = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES), System.IO.Path.GetFileName(archiveUrl));

					if (!File.Exists(archivePath))
					{
						// Checked but no archive: offline stays off until the download finishes.
						offline_mode = false;
						// download offline map :
						if (!DownloadManager.AddGPXUrlToDownload(archiveUrl))
						{
							// Download refused: the toggle goes back to unchecked and stays
							// usable.
							toggleButton.Checked = false;
							toggleButton.Enabled = true;

						}
						else
						{
							// Download queued: the toggle is locked on until TestOffline sees the
							// file.
							toggleButton.Checked = true;
							toggleButton.Enabled = false;

							// An existing token source is reused rather than replaced.
							if (refreshToken == null)
								refreshToken = new CancellationTokenSource();

							Action checkOfflineArchive = delegate ()
							{
								TestOffline();
							};
							// Polls every 5 s, first after 5 s, until TestOffline cancels the
							// token.
							PeriodicRunner.DoPeriodicWorkAsync(checkOfflineArchive,TimeSpan.FromSeconds(5),TimeSpan.FromSeconds(5), refreshToken.Token);
						}
					}
					else
					{
						// Archive already present: offline mode on and the toggle usable.
						toggleButton.Checked = true;
						toggleButton.Enabled = true;
						offline_mode = true;
					}
				}
				else
				{
					// Unchecked but the archive exists: the toggle is turned back on, so the
					// archive alone keeps offline mode on.
					var archiveUrl = "http://maptiles.example/try/ztiles/" + _currentBalade.id + ".zip";
					var archivePath = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES), System.IO.Path.GetFileName(archiveUrl));
					if (File.Exists(archivePath))
					{
						toggleButton.Checked = true;
						toggleButton.Enabled = true;
						offline_mode = true;
					}
				}
			}
		}

		/// <summary>
		/// Ends polling once the archive exists and refreshes the offline row, which then finds the
		/// file and unlocks the toggle.
		/// </summary>
		void TestOffline()
		{
			var archiveUrl = "http://maptiles.example/try/ztiles/" + _currentBalade.id + ".zip";
			var archivePath = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.TILES), System.IO.Path.GetFileName(archiveUrl));

			if (File.Exists(archivePath))
			{
				refreshToken.Cancel();
				refreshToken = null;
				// _clicksView equals View by then, so this call adds no second click handler.
				SetUpOfflineButton();
			}
		}



		/// <summary>
		/// Wires the 2D, 3D, start, resume-back and pause buttons once per page view.
		/// </summary>
		void SetUpMapButton()
		{
			var leftRadioButton = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_map_2dImageButton);
			if (leftRadioButton != null && _clicksView != View)
			{
				leftRadioButton.Click += (object sender, EventArgs e) =>
				{
					var radio = sender as widgetImageButtonCustomisable;
					On2DMapClicked(radio.Checked);
				};
			}
			var rightRadioButton = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_map_3dImageButton);
			if (rightRadioButton != null && _clicksView != View)
			{
				rightRadioButton.Click += (object sender, EventArgs e) =>
				{
					var radio = sender as widgetImageButtonCustomisable;
					On3DMapClicked(radio.Checked);
				};
			}
			var startButton = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_balade_start_imageButton);

			if (startButton != null && _clicksView != View)
			{
				startButton.Click += (object sender, EventArgs e) =>
				{
					var radio = sender as widgetImageButtonCustomisable;
					// Forced to true so every start tap turns monitoring on.
					radio.Checked = true;
					OnStartBalade(radio.Checked);

					// The chronometer offer appears only for one package name and only when no
					// chronometer is started or running.
					if ("sylanex.sebalader" == MainActivity.mainActivity.PackageName && !isBaladeStarted && !isTimerOn)
					{
						Android.App.AlertDialog.Builder dialogChrono = new Android.App.AlertDialog.Builder(Activity);
						dialogChrono.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
						dialogChrono.SetPositiveButton(GetString(Resource.String.start), StartChronoBalade);
						dialogChrono.SetNegativeButton(GetString(Resource.String.no), StartCancelClicked);
						Android.App.AlertDialog alertChrono = dialogChrono.Create();
						alertChrono.SetTitle(GetString(Resource.String.chirono));
						alertChrono.SetMessage(GetString(Resource.String.warningLabelChirono));
						alertChrono.Show();
					}
				};
			}

			var resumeBackButton = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_image);
			if (resumeBackButton != null && _clicksView != View)
			{
				// Freezes the time for the summary dialog and puts the chronometer into a pause
				// that starts now.
				resumeBackButton.Click += (object sender, EventArgs e) =>
				{
					// If it was already paused, the pause so far is first added to startedDate,
					// e.g. paused 2 min: startedDate moves 2 min, so timeSpan excludes them.
					if (!isTimerOn)
					{
						TimeSpan timePaused = DateTime.Now - pausedDate;
						startedDate = startedDate.Add(timePaused);
					}
					var button = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_stop);
					button.Checked = false;
					isTimerOn = false;
					pausedDate = DateTime.Now;
					// Taken after any shift, so timeSpan is the counted time only.
					timeSpan = DateTime.Now - startedDate;
					ShowResumeAlert();
				};
			}

			var resumeStopButton = _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_resume_tapback_stop);
			if (resumeStopButton != null && _clicksView != View)
			{
				// Toggles pause: resuming shifts startedDate by the pause and restarts the loop;
				// pausing records the moment, and the loop exits on its next tick.
				resumeStopButton.Click += (object sender, EventArgs e) =>
				{
					isTimerOn = !isTimerOn;
					if (isTimerOn)
					{
						TimeSpan timePaused = DateTime.Now - pausedDate;
						startedDate = startedDate.Add(timePaused);
						StartTimer();
					}
					else
					{
						pausedDate = DateTime.Now;
					}
				};
			}
		}

		/// <summary>
		/// Start also re-enables off-track alerts that an earlier stop turned off.
		/// </summary>
		public void OnStartBalade(bool selected)
		{
			baladeStarted = selected;
			notifyBalade = baladeStarted;
		}
		public void On3DMapClicked(bool selected)
		{
			GotoMap3D();
		}
		/// <summary>
		/// Selected opens the 2D map page; unselected returns to the text page.
		/// </summary>
		public void OnMapClicked(bool selected)
		{
			if (selected)
			{
				GotoMap2D();
			}
			else
			{
				GotoFiche();
			}
		}
		public void On2DMapClicked(bool selected)
		{
			GotoMap2D();
		}
		/// <summary>
		/// Text page: shows the scroll content and hides the three map frames and the map buttons.
		/// </summary>
		void GotoFiche()
		{
			if (_currentBalade == null)
			{
				return;
			}

			GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
			tracker.Send(new HitBuilders.EventBuilder()
				.SetCategory("UI")
				.SetAction("No Map")
				.SetLabel(_currentBalade.shortTitle + " " + _currentBalade.secondTitle)
				.Build()
			);

			ScrollView scroll = _container.FindViewById<ScrollView>(Resource.Id.fragment_balade_page_content);
			if (scroll != null)
			{
				scroll.Visibility = ViewStates.Visible;
			}
			FrameLayout map = _container.FindViewById<FrameLayout>(Resource.Id.frame_map2D);
			if (map != null)
			{
				map.Visibility = ViewStates.Gone;
			}
			FrameLayout map2 = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapOSM);
			if (map2 != null)
			{
				map2.Visibility = ViewStates.Gone;
			}
			FrameLayout map3D = _container.FindViewById<FrameLayout>(Resource.Id.frame_map3D);
			if (map3D != null)
			{
				map3D.Visibility = ViewStates.Gone;
			}
			FrameLayout resume = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapButtons);
			if (resume != null)
			{
				resume.Visibility = ViewStates.Gone;
			}
		}
		/// <summary>
		/// Opens the map page: keeps the 3D view's bounds, rebuilds the osmdroid map, shows the map
		/// frames and buttons, then creates the Google 2D fragment if needed.
		/// </summary>
		void GotoMap2D()
		{
			if (_currentBalade == null)
			{
				return;
			}

			GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
			tracker.Send(new HitBuilders.EventBuilder()
				.SetCategory("UI")
				.SetAction("Map 2D")
				.SetLabel(_currentBalade.shortTitle + " " + _currentBalade.secondTitle)
				.Build()
			);

			// save center map for OSM, if any
			LatLngBounds region = null;
			// Read before InitMap2DFragment below nulls _map3D.
			if (_map3D != null)
			{
				VisibleRegion vr3D = _map3D.Projection.VisibleRegion;
				region = vr3D.LatLngBounds;
			}

			ScrollView scroll = _container.FindViewById<ScrollView>(Resource.Id.fragment_balade_page_content);
			if (scroll != null)
			{
				scroll.Visibility = ViewStates.Gone;
			}

			// A true result shows the osmdroid frame and hides the Google 2D frame.
			if (!InitMapOSMFragment())
			{
				FrameLayout map = _container.FindViewById<FrameLayout>(Resource.Id.frame_map2D);
				if (map != null)
				{
					map.Visibility = ViewStates.Visible;

					// update camera on the first poi
					if (_map2D != null && region != null)
					{
						var cu = CameraUpdateFactory.NewLatLngBounds(region, 0);
						_map2D.MoveCamera(cu);
					}

				}
				FrameLayout map2 = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapOSM);
				if (map2 != null)
				{
					map2.Visibility = ViewStates.Gone;
				}
			}
			else
			{
				FrameLayout map = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapOSM);
				if (map != null)
				{
					map.Visibility = ViewStates.Visible;
					_OSMMapView.Visibility = ViewStates.Visible;
				}
				FrameLayout map2 = _container.FindViewById<FrameLayout>(Resource.Id.frame_map2D);
				if (map2 != null)
				{
					map2.Visibility = ViewStates.Gone;
				}
			}

			FrameLayout map3D = _container.FindViewById<FrameLayout>(Resource.Id.frame_map3D);
			if (map3D != null)
			{
				map3D.Visibility = ViewStates.Gone;
			}
			FrameLayout resume = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapButtons);
			if (resume != null)
			{
				resume.Visibility = ViewStates.Visible;
			}

			// These lookups are not null-checked, so both radio buttons must exist in the layout.
			_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_map_2dImageButton).Checked = true;
			_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_map_3dImageButton).Checked = false;
			// The fragment is created first; the next two calls do nothing until its map is ready
			// and _map2D is set.
			InitMap2DFragment();
			SetupMap2DIfNeeded();
			DrawGPXFileOnMap(_map2D);
		}

		/// <summary>
		/// Opens the Google 3D map: keeps the 2D view's bounds, hides the other frames, shows the
		/// 3D frame and creates the 3D fragment if needed.
		/// </summary>
		void GotoMap3D()
		{
			if (_currentBalade == null)
			{
				return;
			}

			GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
			tracker.Send(new HitBuilders.EventBuilder()
				.SetCategory("UI")
				.SetAction("Map 3D")
				.SetLabel(_currentBalade.shortTitle + " " + _currentBalade.secondTitle)
				.Build()
			);

			// save center map for OSM, if any
			LatLngBounds region = null;
			// Read before InitMap3DFragment below nulls _map2D.
			if (_map2D != null)
			{
				VisibleRegion vr2D = _map2D.Projection.VisibleRegion;
				region = vr2D.LatLngBounds;
			}

			ScrollView scroll = _container.FindViewById<ScrollView>(Resource.Id.fragment_balade_page_content);
			if (scroll != null)
			{
				scroll.Visibility = ViewStates.Gone;
			}
			FrameLayout map2 = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapOSM);
			if (map2 != null)
			{
				map2.Visibility = ViewStates.Gone;
			}
			FrameLayout map = _container.FindViewById<FrameLayout>(Resource.Id.frame_map2D);
			if (map != null)
			{
				map.Visibility = ViewStates.Gone;
			}
			FrameLayout map3D = _container.FindViewById<FrameLayout>(Resource.Id.frame_map3D);
			if (map3D != null)
			{
				map3D.Visibility = ViewStates.Visible;

				// update camera on the first poi
				if (_map3D != null && region != null)
				{
					var cu = CameraUpdateFactory.NewLatLngBounds(region, 0);
					_map3D.MoveCamera(cu);
				}
			}
			FrameLayout resume = _container.FindViewById<FrameLayout>(Resource.Id.frame_mapButtons);
			if (resume != null)
			{
				resume.Visibility = ViewStates.Visible;
			}

			_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_map_2dImageButton).Checked = false;
			_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.fragment_mappage_map_3dImageButton).Checked = true;
			InitMap3DFragment();
			SetupMap3DIfNeeded();
			DrawGPXFileOnMap(_map3D);
		}

		/// <summary>
		/// Writes the short title and, when the config value is non-empty, its colour parsed as a
		/// colour string.
		/// </summary>
		void SetTitle(Balade balade)
		{
			if (balade == null)
			{
				System.Console.WriteLine("################ Balade is Null #################");
				return;
			}

			// add title (short title)
			var title = _container.FindViewById<TextView>(Resource.Id.fragment_balade_title);
			if (title != null)
			{
				title.Text = balade.shortTitle;
				//define text color with an option
				var itemTitleColor = Customisation.Config("ItemFicheTitleColor");
				if (itemTitleColor != null && itemTitleColor.Length > 0)
				{
					title.SetTextColor(Color.ParseColor(itemTitleColor));
				}
			}
		}

		/// <summary>
		/// Fills the gallery from the database's illustrations of the walk; a tap passes its
		/// position to ClickOnIllustrationCarrousel.
		/// </summary>
		void CreateGallery(Balade balade)
		{
			if (balade == null)
			{
				return;
			}
			List<Illustration> ill = DatabaseManager.Instance.GetIllustrationsOfBalade(balade);
			var gallery = _container.FindViewById<Gallery>(Resource.Id.gallery);

			if (gallery == null)
			{
				return;
			}

			gallery.SetSpacing(LayoutConstants.SPACE_BETWEEN_ELEMENTS_IN_GALLERY);
			ImageAdapter adapter = new ImageAdapter(Activity);
			adapter.big = true;
			adapter.SetIllustrations(ill);
			gallery.Adapter = adapter;

			/// We link the event on the illustration
			if (_clicksView != View)
			{
				// Attached once per view, like the button handlers.
				gallery.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs args) =>
				{
					ClickOnIllustrationCarrousel(args.Position);
				};
			}
		}

		/// <summary>
		/// Fills thumbnail, sponsor, titles, summary, publisher, share button and HTML content, and
		/// sets two texts from configuration.
		/// </summary>
		void FillLabels(Balade balade)
		{
			if (balade == null)
			{
				return;
			}

			// add thumbnail
			var thumbnail = _container.FindViewById<ImageView>(Resource.Id.fragment_balade_thumbnail);
			if (thumbnail != null)
			{
				SetThumbnail(thumbnail, balade);
			}

			// add sponsor 
			var sponsor = _container.FindViewById<ImageButton>(Resource.Id.fragment_balade_sponsor);
			if (sponsor != null)
			{
				SetThumbnailSponsor(sponsor, balade);
			}

			// add title (short title)
			var title = _container.FindViewById<TextView>(Resource.Id.fragment_balade_title);
			if (title != null)
			{
				title.Text = balade.shortTitle;
				//define text color with an option
				var itemTitleColor = Customisation.Config("ItemFicheTitleColor");
				if (itemTitleColor != null && itemTitleColor.Length > 0)
				{
					title.SetTextColor(Color.ParseColor(itemTitleColor));
				}
			}

			// add subtitle
			var subtitle = _container.FindViewById<TextView>(Resource.Id.fragment_balade_subtitle);
			if (subtitle != null)
			{
				subtitle.Text = balade.secondTitle;
			}

			// add resume
			var resume = _container.FindViewById<TextView>(Resource.Id.fragment_balade_resume);
			if (resume != null)
			{
				resume.Text = balade.resume;
			}
			// add editeur
			var editeur = _container.FindViewById<TextView>(Resource.Id.fragment_balade_editeur);
			// Publisher line is written only when there is a publisher; otherwise the label keeps
			// its layout text.
			if (editeur != null && balade.editeur != null && balade.editeur.Length > 0)
			{
				editeur.Text = "Editeur : " + balade.editeur;
			}

			// add share balade button (share text with another application)
			if (_container.FindViewById(Resource.Id.shareButton) != null && _clicksView != View)
			{
				// Share sends plain text whose subject and body come from config format strings
				// with {0} replaced by the short title.
				_container.FindViewById<ImageButton>(Resource.Id.shareButton).Click += (a, b) =>
				{
					GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
					Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
					tracker.Send(new HitBuilders.EventBuilder()
						.SetCategory("UI")
						.SetAction("Share Balade")
						.SetLabel(balade.shortTitle + " " + balade.secondTitle)
						.Build()
					);

					Intent intentShareFile = new Intent(Intent.ActionSend);
					intentShareFile.SetType("text/plain");
					intentShareFile.AddFlags(ActivityFlags.NewDocument);
					intentShareFile.PutExtra(Intent.ExtraSubject, string.Format(Customisation.Config("Share_Balade_lite"), balade.shortTitle));
					intentShareFile.PutExtra(Intent.ExtraText, string.Format(Customisation.Config("Share_Balade"), balade.shortTitle));
					Activity.StartActivity(Intent.CreateChooser(intentShareFile, Customisation.Config("ShareBalade")));
				};
			}

			// add content
			var content = _container.FindViewById<TextView>(Resource.Id.fragment_balade_content);
			if (content != null)
			{
				// Line breaks become <br>: CRLF first, then LF, then CR, so "a\r\nb" gives one
				// <br>, not two.
				content.TextFormatted = Html.FromHtml(balade.content.Replace("\r\n", "<br>").Replace("\n", "<br>").Replace("\r", "<br>"));
			}

			var poiTitle = _container.FindViewById<TextView>(Resource.Id.fragment_page_fiche_poi_title);
			// Neither label is null-checked, so both must exist in the layout.
			poiTitle.Text = Customisation.Config("baladeMap2DStartText");

			var shareText = _container.FindViewById<TextView>(Resource.Id.shareButtonText);
			shareText.Text = Customisation.Config("shareButtonBaladeText");
		}

		/// <summary>
		/// Loads the miniature URL into the image, or an empty URL when there is no miniature, with
		/// the default icon shown meanwhile.
		/// </summary>
		void SetThumbnail(ImageView img, Balade b)
		{
			if (b == null)
			{
				return;
			}
			if (img == null)
			{
				return;
			}

			if (b.illustration_image_miniature == null)
			{
				img.SetUrlDrawable(string.Empty, MainActivity.default_icon);
			}
			else
			{
				img.SetUrlDrawable(b.illustration_image_miniature.uri, MainActivity.default_icon);
			}

			img.SetScaleType(ImageView.ScaleType.FitXy);
		}

		/// <summary>
		/// Sponsor order: the walk's own, else the pack's; with neither the button is hidden.
		/// </summary>
		void SetThumbnailSponsor(ImageButton img, Balade b)
		{
			if (b == null)
			{
				return;
			}
			if (img == null)
			{
				return;
			}
			Sponsor sponsor;
			if (b.Sponsor == null) //if we dl from another view we try to display pack sponsor
			{
				if (_fromPack == null)
				{
					img.Visibility = ViewStates.Gone;
					return;
				}
				if (_fromPack.sponsor == null)
				{
					img.Visibility = ViewStates.Gone;
					return;
				}
				sponsor = _fromPack.sponsor;
			}
			else
			{
				sponsor = b.Sponsor;
			}

			// Image size comes from layout constants, not from the downloaded picture.
			img.SetUrlDrawable(sponsor.illustration_image_miniature_url, MainActivity.default_icon);
			img.SetScaleType(ImageView.ScaleType.FitXy);
			img.LayoutParameters.Width = LayoutConstants.IMAGE_SPONSOR_THUMBNAIL_IN_FICHE_WIDTH;
			img.LayoutParameters.Height = LayoutConstants.IMAGE_SPONSOR_THUMBNAIL_IN_FICHE_HEIGHT;

			if (_clicksView != View)
			{
				img.Click += (a, c) =>
				{
					ClickOnSponsorLogo(sponsor);
				};
			}
		}

		void ClickOnIllustrationCarrousel(int index)
		{
			// An index past the walk's illustrations is ignored.
			if (_currentBalade.illustrationsObjects.Count > index)
			{ // ensure at least of the index we need are available
				var illA = _currentBalade.illustrationsObjects[index];
				FragmentIllustration.OnIllustrationSelectedListener listener = null;
				try
				{
					listener = (FragmentIllustration.OnIllustrationSelectedListener)Activity;
				}
				catch (SystemException e)
				{
					throw new SystemException(Activity.ToString() + " must implement OnIllustrationSelectedListener " + e.ToString());
				}
				listener.OpenIllustrationFragment(illA);
			}
		}

		/// <summary>
		/// Forwards the sponsor to the activity; any failure is rethrown with its message only.
		/// </summary>
		void ClickOnSponsorLogo(Sponsor s)
		{
			try
			{
				var listener = (OnItemSelectedListener)Activity;
				listener.OnSponsorSelected(s);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message);
			}
		}

		/// <summary>
		/// Each helper shows its row when the walk has a value and hides it otherwise.
		/// </summary>
		void SetParams(Balade b)
		{
			if (b == null)
			{
				return;
			}
			// set up all params
			SetNote(b, b.note);
			SetEnfant(b);
			SetLevel(b);
			SetBalisage(b);
			SetDenivele(b);
			SetDistance(b);
			SetDuree(b);
			SetLieuDepart(b);
			SetTypeActivite(b);
		}

		/// <summary>
		/// Shows the duration range, one bound, or hides the row, with ':' turned into 'h', e.g.
		/// "2:30" and "3:00" give "2h30 à 3h00".
		/// </summary>
		void SetDuree(Balade b)
		{
			TextView pTxt = _container.FindViewById<TextView>(Resource.Id.fragment_balade_duree);
			if (pTxt != null)
			{
				// both min and max balade durations :
				if(!String.IsNullOrEmpty(b.caracteristiques_parcours_duree) && !String.IsNullOrEmpty(b.caracteristiques_parcours_dureemax))
				{
					pTxt.Text = String.Format("{0} à {1}", b.caracteristiques_parcours_duree.Replace(":", "h"), b.caracteristiques_parcours_dureemax.Replace(":", "h"));
					pTxt.Visibility = ViewStates.Visible;
					_container.FindViewById<TextView>(Resource.Id.fragment_balade_duree_title).Visibility = ViewStates.Visible;
					_container.FindViewById(Resource.Id.layoutChrono).Visibility = ViewStates.Visible;
				}
				// only min balade duration :
				else if (!String.IsNullOrEmpty(b.caracteristiques_parcours_duree))
				{
					pTxt.Text = b.caracteristiques_parcours_duree.Replace(":", "h");
					pTxt.Visibility = ViewStates.Visible;
					_container.FindViewById<TextView>(Resource.Id.fragment_balade_duree_title).Visibility = ViewStates.Visible;
					_container.FindViewById(Resource.Id.layoutChrono).Visibility = ViewStates.Visible;
				}
				// only max balade duration :
				else if (!String.IsNullOrEmpty(b.caracteristiques_parcours_dureemax))
				{
					pTxt.Text = b.caracteristiques_parcours_dureemax.Replace(":", "h");
					pTxt.Visibility = ViewStates.Visible;
					_container.FindViewById<TextView>(Resource.Id.fragment_balade_duree_title).Visibility = ViewStates.Visible;
					_container.FindViewById(Resource.Id.layoutChrono).Visibility = ViewStates.Visible;
				}
				else // nothing is filled in : we hide the layout for thoses infos :
				{
					pTxt.Visibility = ViewStates.Gone;
					_container.FindViewById<TextView>(Resource.Id.fragment_balade_duree_title).Visibility = ViewStates.Gone;
					_container.FindViewById(Resource.Id.layoutChrono).Visibility = ViewStates.Gone;
				}
			}
		}
		/// <summary>
		/// Shows the difficulty icon only when the level text parses as an integer; a null or
		/// non-numeric value hides it.
		/// </summary>
		void SetLevel(Balade b)
		{
			var pDifficultyIcon = _container.FindViewById<widgetIconDifficulty>(Resource.Id.fragment_balade_info_difficulty);

			int level;
			bool result = Int32.TryParse(b.caracteristiques_parcours_niveau_unique, out level);

			if (result && pDifficultyIcon != null)
			{
				pDifficultyIcon.SetLevel(level);
				pDifficultyIcon.Visibility = ViewStates.Visible;
				_container.FindViewById(Resource.Id.layoutDifficulty).Visibility = ViewStates.Visible;
			}
			else if (pDifficultyIcon != null)
			{
				pDifficultyIcon.Visibility = ViewStates.Gone;
				_container.FindViewById(Resource.Id.layoutDifficulty).Visibility = ViewStates.Gone;
			}
		}
		/// <summary>
		/// A negative note leaves the widget's current display; tapping it opens the comment page.
		/// </summary>
		void SetNote(Balade b, int note = 0)
		{
			var pNoteView = _container.FindViewById<widgetIconNote>(Resource.Id.widgetIconNote);
			if (pNoteView != null)
			{
				// The default 0 is drawn as a note too; only below zero is skipped.
				if (note >= 0)
				{
					pNoteView.SetNote(note);
				}

				if (_clicksView != View)
				{
					pNoteView.Click += (object sender, EventArgs e) =>
					{
						OpenNotePopup();
					};
				}
			}
		}
		/// <summary>
		/// Children icon is shown only for walks marked as suitable for children.
		/// </summary>
		void SetEnfant(Balade b)
		{
			var pImg = _container.FindViewById(Resource.Id.fragment_balade_enfant);
			if (pImg != null)
			{
				if (b.is_parcours_enfants)
				{
					pImg.Visibility = ViewStates.Visible;
				}
				else
				{
					pImg.Visibility = ViewStates.Gone;
				}
			}
		}
		/// <summary>
		/// Waymarking row is hidden when the text is empty.
		/// </summary>
		void SetBalisage(Balade b)
		{
			var pTxt = _container.FindViewById<TextView>(Resource.Id.fragment_balade_balisage);
			if (pTxt != null && !String.IsNullOrEmpty(b.balisage))
			{
				pTxt.Text = b.balisage;
				pTxt.Visibility = ViewStates.Visible;
				_container.FindViewById(Resource.Id.layoutBalisage).Visibility = ViewStates.Visible;
			}
			else if (pTxt != null)
			{
				pTxt.Visibility = ViewStates.Gone;
				_container.FindViewById(Resource.Id.layoutBalisage).Visibility = ViewStates.Gone;
			}
		}
		void SetDenivele(Balade b)
		{
			var pTxt = _container.FindViewById<TextView>(Resource.Id.fragment_balade_info_denivele);
			if (pTxt != null && !String.IsNullOrEmpty(b.caracteristiques_parcours_denivelle))
			{
				// Height gain is shown with " m" appended to the stored text.
				pTxt.Text = b.caracteristiques_parcours_denivelle + " m";
				pTxt.Visibility = ViewStates.Visible;
				_container.FindViewById(Resource.Id.layoutLevel).Visibility = ViewStates.Visible;
			}
			else if (pTxt != null)
			{
				pTxt.Visibility = ViewStates.Gone;
				_container.FindViewById(Resource.Id.layoutLevel).Visibility = ViewStates.Gone;
			}
		}
		void SetDistance(Balade b)
		{
			var pTxt = _container.FindViewById<TextView>(Resource.Id.fragment_balade_info_distance);
			if (pTxt != null && !String.IsNullOrEmpty(b.caracteristiques_parcours_distance))
			{
				// Distance is shown with " km" appended to the stored text.
				pTxt.Text = b.caracteristiques_parcours_distance + " km";
				pTxt.Visibility = ViewStates.Visible;
				_container.FindViewById(Resource.Id.layoutDistance).Visibility = ViewStates.Visible;
			}
			else if (pTxt != null)
			{
				pTxt.Visibility = ViewStates.Gone;
				_container.FindViewById(Resource.Id.layoutDistance).Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Starting point row is hidden when the text is empty.
		/// </summary>
		void SetLieuDepart(Balade b)
		{
			var pTxt = _container.FindViewById<TextView>(Resource.Id.fragment_balade_lieudepart);
			if (pTxt != null && !String.IsNullOrEmpty(b.lieudepart))
			{
				pTxt.Text = b.lieudepart;
				pTxt.Visibility = ViewStates.Visible;
				_container.FindViewById(Resource.Id.layoutLieuDepart).Visibility = ViewStates.Visible;
			}
			else if (pTxt != null)
			{
				pTxt.Visibility = ViewStates.Gone;
				_container.FindViewById(Resource.Id.layoutLieuDepart).Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Opens directions from the user's position to the walk's start, first in the Google Maps
		/// app, then in any app that can view the URL.
		/// </summary>
		void GoToBalade()
		{
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));
			tracker.Send(new HitBuilders.EventBuilder()
				.SetCategory("UI")
				.SetAction("Goto Balade")
				.SetLabel(_currentBalade.shortTitle + " " + _currentBalade.secondTitle)
				.Build()
			);

			// Decimal commas become dots, e.g. "45,5" turns into "45.5", so the comma stays only
			// as the separator between latitude and longitude.
			String lat1 = ("" + MainActivity.mainActivity.latitude()).Replace(",", ".");
			String lng1 = ("" + MainActivity.mainActivity.longitude()).Replace(",", ".");
			String lat2 = ("" + _currentBalade.latitude).Replace(",", ".");
			String lng2 = ("" + _currentBalade.longitude).Replace(",", ".");
			Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse("http://maps.google.com/maps?saddr=" + lat1 + "," + lng1 + "&daddr=" + lat2 + "," + lng2 + " (" + _currentBalade.secondTitle + ")");
			Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
			// Targets the Maps activity by class name; ActivityNotFoundException is thrown when it
			// is not installed.
			mapIntent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");
			mapIntent.AddFlags(ActivityFlags.NewTask);
			try
			{
				StartActivity(mapIntent);
			}
			catch (ActivityNotFoundException)
			{
				// If no app can view the URL either, the tap does nothing.
				try
				{
					Intent unrestrictedIntent = new Intent(Intent.ActionView, gmmIntentUri);
					StartActivity(unrestrictedIntent);

				}
				catch (Android.Content.ActivityNotFoundException)
				{

				}
			}
		}

		/// <summary>
		/// Joins the activities with a space after each, e.g. ["Walk", "Bike"] gives "Walk Bike ".
		/// </summary>
		void SetTypeActivite(Balade b)
		{
			var pTxt = _container.FindViewById<TextView>(Resource.Id.fragment_balade_activities);
			// The label is used without a null check when there are activities.
			if (b.activitiesList.Count > 0)
			{
				pTxt.Text = string.Empty;
				foreach (string s in b.activitiesList)
				{
					pTxt.Text += s;
					pTxt.Text += " ";
				}
				pTxt.Visibility = ViewStates.Visible;
				_container.FindViewById(Resource.Id.layoutActivites).Visibility = ViewStates.Visible;
			}
			else if (pTxt != null)
			{
				pTxt.Visibility = ViewStates.Gone;
				_container.FindViewById(Resource.Id.layoutActivites).Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Both false: this page offers no search or advanced search.
		/// </summary>
		public bool ShowSearch()
		{
			return false;
		}

		public bool ShowAdvancedSearch()
		{
			return false;
		}

		/// <summary>
		/// Null when no walk is set.
		/// </summary>
		public string GetTitle()
		{
			if (_currentBalade != null)
			{
				return _currentBalade.shortTitle;
			}
			return null;
		}

		/// <summary>
		/// Both return true, marking query events handled without acting on them.
		/// </summary>
		public bool OnQueryTextChange(string newText)
		{
			return true;
		}

		public bool OnQueryTextSubmit(string query)
		{
			return true;
		}


	}
}
