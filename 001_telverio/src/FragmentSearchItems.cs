/*
 * Lists walks, points or both, loaded from the database by id, filters them with the search text,
 * and can swap the list for a 2D or 3D Google map of the same items. A Set*Items call stores the
 * ids. ResetSearch reloads the full arrays and copies them into the search lists.
 * OnQueryTextSubmit narrows and sorts those lists, and CreateList binds them to the list view
 * according to _item_type. Only one map fragment is kept at a time, and _opening_map_mode tells
 * OnMapReady which map to set up once that fragment's view exists. SortExtension supplies the sort
 * key picked by MainActivity.sortMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Android.Gms.Analytics;
using Android.Graphics;
using Android.Locations;
using Android.Util;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Java.Interop;

using System.Diagnostics;
using Android.Content.PM;
using Newtonsoft.Json;
using System.Xml.Linq;

using System.IO;

namespace telverio
{
    class FragmentSearchItem : SBFragment, IOnCompleteMapListener, ISearchListener, IClickMapListener, Android.Widget.SearchView.IOnQueryTextListener
    {
        /// <summary>
        /// Full sets as loaded from the database; each filter pass starts again from these, not
        /// from the narrowed lists.
        /// </summary>
        private Balade[] itemsBalades;
        private POI[] itemsPOIs;

        /// <summary>
        /// Ids given to the last Set*Items call that set them; ResetSearch reloads the full arrays
        /// from these.
        /// </summary>
        private int[] itemsBaladesID;
        private int[] itemsPOIsID;

        /// <summary>
        /// Filtered, sorted subsets bound to the list; OnListItemClick indexes straight into them.
        /// </summary>
        List<Balade> searchItemsBalades;
        List<POI> searchItemsPOIs;

        //map2d
        GoogleMap _map2D;
        MapFragment2DWithCallBack _map2DFragment;

        //map3d
        MapFragment3DWithCallBack _map3DFragment;
        GoogleMap _map3D;

        /// <summary>
        /// Parent view group passed to OnCreateView; CreateList looks up the list view here for the
        /// mixed list.
        /// </summary>
        ViewGroup _container;

        protected const int TYPEBALADEINDEX = 1;
        protected const int TYPEPOIINDEX = 2;

        public class ListItemClickEventArgs : EventArgs
        {
            public int position { get; set; }
        }

        /// <summary>
        /// Reloads the full arrays, refills the search lists with every item, then reruns the
        /// filter with an empty query. An id array that is null or empty triggers no reload, so
        /// items loaded by an earlier call stay in place.
        /// </summary>
        public void ResetSearch()
        {
            if (itemsBaladesID != null && itemsBaladesID.Count() > 0)
            {
                this.itemsBalades = DatabaseManager.Instance.GetBaladesByIds(itemsBaladesID.ToList()).ToArray();
            }

            if (itemsPOIsID != null  && itemsPOIsID.Count() > 0)
            {
                this.itemsPOIs = DatabaseManager.Instance.GetPOIsByIds(itemsPOIsID.ToList()).ToArray();
            }


            // A null full array gives an empty list rather than null, so the counts and copies
            // made later do not fail.
            if (itemsBalades != null)
            {
                searchItemsBalades = new List<Balade>(itemsBalades);
            }
            else
            {
                searchItemsBalades = new List<Balade>();
            }

            if (itemsPOIs != null)
            {
                this.searchItemsPOIs = new List<POI>(itemsPOIs);
            }
            else
            {
                this.searchItemsPOIs = new List<POI>();
            }

            // Re-filtering also logs an analytics search event and rebuilds the list view.
            OnQueryTextSubmit(string.Empty);
        }

        /// <summary>
        /// Selects which lists are shown and which adapter is used. NONE means no Set*Items call
        /// has run yet, and OnResume then loads every walk.
        /// </summary>
        private enum ITEM_TYPE
        {
            NONE,
            BALADE,
            POI,
            BALADE_POI
        }
        private ITEM_TYPE _item_type;

        public FragmentSearchItem()
        {
        }

        /// <summary>
        /// _item_type is set after ResetSearch, so the list built inside ResetSearch still uses the
        /// previous type. The second filter and CreateList then rebuild it with the walk adapter.
        /// The activity's activity-type and level forms are rebuilt from the filtered walks.
        /// </summary>
        public void SetBaladeItems(int[] balades)
        {
            this.itemsBaladesID = balades;

            ResetSearch();

            this._item_type = ITEM_TYPE.BALADE;

            OnQueryTextSubmit(string.Empty);
            CreateList();

            MainActivity.mainActivity.ConstructTypeActivityFormItem(searchItemsBalades);
            MainActivity.mainActivity.ConstructTypeLevelFormItem(searchItemsBalades);
        }
        
        /// <summary>
        /// Same sequence as SetBaladeItems, for points; only the point type form is rebuilt.
        /// </summary>
        public void SetPOIItems(int[] pois)
        {
            this.itemsPOIsID = pois;

            ResetSearch();

            this._item_type = ITEM_TYPE.POI;

            OnQueryTextSubmit(string.Empty);
            CreateList();
            MainActivity.mainActivity.ConstructTypePOIFormItem(searchItemsPOIs);
        }

        /// <summary>
        /// Shows both kinds in one sectioned list and rebuilds all three filter forms.
        /// </summary>
        public void SetItems(int[] balades, int[] pois)
        {
            this.itemsBaladesID = balades;
            this.itemsPOIsID = pois;

            ResetSearch();

            this._item_type = ITEM_TYPE.BALADE_POI;

            OnQueryTextSubmit(string.Empty);
            CreateList();

            MainActivity.mainActivity.ConstructTypeActivityFormItem(searchItemsBalades);
            MainActivity.mainActivity.ConstructTypeLevelFormItem(searchItemsBalades);
            MainActivity.mainActivity.ConstructTypePOIFormItem(searchItemsPOIs);
        }


        /// <summary>
        /// Keeps the container for later lookups and inflates without attaching, so the fragment
        /// manager attaches the returned view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            this._container = container;
            View rootView = inflater.Inflate(Resource.Layout.FragmentSearchItems, container, false);

            UITools.ChangeFont(this.Activity, rootView, MainActivity.HelveticaFont);

            return rootView;
        }

        /// <summary>
        /// Each resume takes back the search bar, search callback and map listener from the
        /// activity, because other fragments, such as the web view fragment, register their own.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.SEARCH_MODE);
            MainActivity.mainActivity.RegisterSearchCallback(this);
            MainActivity.mainActivity.mapListener = this;
            

            // First showing with no items set: show every walk id known across all applications.
            if (_item_type == ITEM_TYPE.NONE)
            {
                this.SetBaladeItems(DatabaseManager.Instance.baladesFromAllApplicationsID.ToArray());
            }
            else
            {
                CreateList();
            }

            SetUpMapButton();

            // The list, not a map, is visible after each resume.
            this.GotoFiche();
        }

        /// <summary>
        /// Builds a fresh adapter from the current search lists for the active type. Returns the
        /// list view, or null when the fragment has no activity or the view is not found.
        /// </summary>
        ListView CreateList()
        {
            if (this.Activity == null)
                return null;


            ListView itemsList = this.Activity.FindViewById<ListView>(Resource.Id.itemsListView);
            switch (_item_type)
            {
            case ITEM_TYPE.BALADE:
                    BaladArrayCustomAdapter baladAdapter = new BaladArrayCustomAdapter(this.Activity, searchItemsBalades.ToArray());
                    itemsList = this.Activity.FindViewById<ListView>(Resource.Id.itemsListView);
                    if (itemsList == null)
                        return null;
                    itemsList.Adapter = baladAdapter;
                    break;
            case ITEM_TYPE.POI:
                    POIArrayCustomAdapter poiAdapter = new POIArrayCustomAdapter(this.Activity, searchItemsPOIs.ToArray());
                    itemsList = this.Activity.FindViewById<ListView>(Resource.Id.itemsListView);
                    if (itemsList == null)
                        return null;
                    itemsList.Adapter = poiAdapter;
                    break;
            // Two adapters become sections of one adapter, walks first, with titles taken from
            // config keys. The row offsets in OnListItemClick rely on this order.
            case ITEM_TYPE.BALADE_POI:
                    BaladArrayCustomAdapter baladPOIAdapter = new BaladArrayCustomAdapter(this.Activity, searchItemsBalades.ToArray());
                POIArrayCustomAdapter poiPOIAdapter = new POIArrayCustomAdapter(this.Activity, searchItemsPOIs.ToArray());


                BaladPOIArrayCustomAdapter adapter = new BaladPOIArrayCustomAdapter(this.Activity);
                adapter.addSection(Customisation.Config("Section_Balade"), baladPOIAdapter);
                adapter.addSection(Customisation.Config("Section_POI"), poiPOIAdapter);

                // Unlike the other cases, this one looks up the list in _container rather than in
                // the activity.
                itemsList = this._container.FindViewById<ListView>(Resource.Id.itemsListView);
                    if (itemsList == null)
                        return null;
                    itemsList.Adapter = adapter;
                    break;
            }
            

            // Removed first, so the list keeps one handler however often it is rebuilt.
            itemsList.ItemClick -= OnListItemClick;
            itemsList.ItemClick += OnListItemClick;
            // A transparent cache colour hint lets the list background show through while
            // scrolling.
            itemsList.CacheColorHint = Color.Transparent;

            return itemsList;
        }

        /// <summary>
        /// Turns a row position into an item of the search lists and hands it to UIManager.
        /// Positions match list indexes only because the adapters were built from these same lists.
        /// </summary>
        public void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int position = e.Position;
			switch (_item_type)
			{
			case ITEM_TYPE.BALADE:
				{
					Balade item = searchItemsBalades[position];
					UIManager.Instance.OnBaladeSelected(item);
				}
				break;
			case ITEM_TYPE.POI:
				POI poi = searchItemsPOIs[position];
				// A point with no content is not opened.
				if (poi.content != null && poi.content.Length > 0)
				{
					UIManager.Instance.OnPOISelected(poi);
				}
				break;
			// Positions count one section title row before each section. With 3 walks, rows 1 to 3
			// give walks 0 to 2, row 4 is the point title, and row 5 gives point 5 − (3 + 2) = 0.
			case ITEM_TYPE.BALADE_POI:
				if (position < searchItemsBalades.Count + 1)
				{
					Balade itemBalade = searchItemsBalades[position - 1];
					UIManager.Instance.OnBaladeSelected(itemBalade);
				}
				else
				{
					POI poiBalade = searchItemsPOIs[position - (searchItemsBalades.Count + 2)];
					UIManager.Instance.OnPOISelected(poiBalade);
				}
				break;
			}
        }

        /// <summary>
        /// Creates the 2D fragment only when none exists. The mode is set before the commit runs,
        /// so OnMapReady, which the fragment calls from OnViewCreated, picks the 2D setup. An
        /// existing 3D fragment is detached and disposed, and its map is cleared, so returning to
        /// 3D builds a new one.
        /// </summary>
        private void InitMap2DFragment()
        {
            if (_map2DFragment == null)
            {
                GoogleMapOptions options = new GoogleMapOptions().InvokeMapType(GoogleMap.MapTypeNormal)
                    .InvokeZoomControlsEnabled(false)
                    .InvokeCompassEnabled(true);

                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                _opening_map_mode = MapTools.OPENING_MAP_MODE.Map2D;
                _map2DFragment = new MapFragment2DWithCallBack();
                _map2DFragment.mListener = this;

                if (_map3DFragment != null)
                {
                    transaction.Detach(_map3DFragment);
					_map3DFragment.Dispose();
                    _map3DFragment = null;
                    _map3D = null;
                }

                transaction.Add(Resource.Id.mapCurrentBaladeFrameLayout, _map2DFragment, "SearchItemsMap");
                transaction.Commit();
            }
        }

        /// <summary>
        /// Mirror of InitMap2DFragment for the hybrid 3D map, placed in its own frame layout.
        /// </summary>
        private void InitMap3DFragment()
        {
            if (_map3DFragment == null)
            {
                GoogleMapOptions options = new GoogleMapOptions().InvokeMapType(GoogleMap.MapTypeHybrid)
                    .InvokeZoomControlsEnabled(false)
                    .InvokeCompassEnabled(true);

                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                _map3DFragment = new MapFragment3DWithCallBack();
                _map3DFragment.mListener = this;
                _opening_map_mode = MapTools.OPENING_MAP_MODE.Map3D;

                if (_map2DFragment != null)
                {
                    transaction.Detach(_map2DFragment);
					_map2DFragment.Dispose();
                    _map2DFragment = null;
                    _map2D = null;
                }

                transaction.Add(Resource.Id.map3DCurrentBaladeFrameLayout, _map3DFragment, "SearchItemsMap3D");
                transaction.Commit();
            }
        }

        MapTools.OPENING_MAP_MODE _opening_map_mode;
        /// <summary>
        /// Called by either map fragment once its view is created.
        /// </summary>
        public void OnMapReady()
        {
            if (_opening_map_mode == MapTools.OPENING_MAP_MODE.Map2D)
            {
                this.SetupMap2DIfNeeded();
            }
            else
            {
                this.SetupMap3DIfNeeded();
            }
        }
        /// <summary>
        /// Sets a map up only once. If the fragment has no map yet, _map2D stays null and a later
        /// call, such as OnMapReady, tries again. Once it is set, the guard keeps markers from
        /// being added twice.
        /// </summary>
        private void SetupMap2DIfNeeded()
        {
            if (_map2DFragment == null)
            {
                return;
            }

            if (_map2D == null)
            {
                _map2D = _map2DFragment.Map;
                if (_map2D != null)
                {
                    _currentMap = _map2D;
                    this.SetUpMap2DCamera(_map2D);
                    this.SetUpPoisOnMap(_map2D);
                    this.SetUpBaladesOnMap(_map2D);
                }
            }
        }
        private void SetupMap3DIfNeeded()
        {
            if (_map3DFragment == null)
            {
                return;
            }

            if (_map3D == null)
            {
                _map3D = _map3DFragment.Map;
                if (_map3D != null)
                {
                    _currentMap = _map3D;
                    this.SetUpMap3DCamera(_map3D);
                    this.SetUpPoisOnMap(_map3D);
                    this.SetUpBaladesOnMap(_map3D);
                }
            }
        }


        GoogleMap _currentMap;

        /// <summary>
        /// Frames all walks if there are any, else all points; when both lists are empty, or none
        /// of the framed items is placed, the camera is left where it is.
        /// </summary>
        private void SetUpMap2DCamera(GoogleMap _map)
        {
            LatLngBounds bounds = null;

            if (searchItemsBalades != null && searchItemsBalades.Count > 0)
            {
                bounds = GetAverageBaladeLatLngBounds();
            }
            else if (searchItemsPOIs != null && searchItemsPOIs.Count > 0)
            {
                bounds = GetAveragePOILatLngBounds();
            }

            View rootView = this.Activity.FindViewById<FrameLayout>(Resource.Id.mapCurrentBaladeFrameLayout);
            if (bounds != null)
            {
                DisplayMetrics metrics = MainActivity.mainActivity.Resources.DisplayMetrics;
                // Fits the bounds into the full screen width and a height 50 pixels less than the
                // screen's, with no padding. On a 1080 × 1920 screen the box is 1080 × 1870.
                CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds, metrics.WidthPixels, metrics.HeightPixels - 50, 0);

                _map.MoveCamera(cameraUpdate);
            }
        }


        /// <summary>
        /// Centres on the mean of the placed walks at zoom 18, bearing 155° and tilt 65°, and
        /// animates there rather than jumping. Points are not used, and with no placed walks the
        /// target is (0, 0).
        /// </summary>
        private void SetUpMap3DCamera(GoogleMap _map)
        {
            LatLng center = GetAverageBaladeLatLng();
            CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
            builder.Target(center);
            builder.Zoom(18f);
            builder.Bearing(155f);
            builder.Tilt(65f);
            CameraPosition cameraPosition = builder.Build();

            _map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
        }

        /// <summary>
        /// An item is skipped when either coordinate is zero. For example, walks at (45.0, 6.0) and
        /// (45.2, 6.4) plus one at (0, 6.1) give count 2 and a mean of (45.1, 6.2).
        /// </summary>
        private LatLng GetAverageBaladeLatLng()
        {
            double latSum = 0;
            double longSum = 0;
            int count = 0;
            foreach (Balade balade in searchItemsBalades)
            {
                if (balade.latitude != 0 && balade.longitude != 0)
                {
                    latSum += balade.latitude;
                    longSum += balade.longitude;
                    count++;
                }
            }
            double latAverage = 0;
            double longAverage = 0;
            if (count > 0)
            {
                latAverage = latSum / count;
                longAverage = longSum / count;
            }
            return new LatLng(latAverage, longAverage);
        }
        /// <summary>
        /// Skips zero coordinates as above. LatLngBounds.Builder.Build throws if nothing was
        /// included, so when every item has a zero coordinate this returns null instead.
        /// </summary>
        private LatLngBounds GetAverageBaladeLatLngBounds()
        {
            LatLngBounds.Builder builder = new LatLngBounds.Builder();
            bool included = false;
            foreach (Balade balade in searchItemsBalades)
            {
                if (balade.latitude != 0 && balade.longitude != 0)
                {
                    builder.Include(new LatLng(balade.latitude, balade.longitude));
                    included = true;
                }
            }
            return included ? builder.Build() : null;
        }

        /// <summary>
        /// Same as the walk bounds, taken over the filtered points.
        /// </summary>
        private LatLngBounds GetAveragePOILatLngBounds()
        {
            LatLngBounds.Builder builder = new LatLngBounds.Builder();
            bool included = false;
            foreach (POI poi in searchItemsPOIs)
            {
                if (poi.latitude != 0 && poi.longitude != 0)
                {
                    builder.Include(new LatLng(poi.latitude, poi.longitude));
                    included = true;
                }
            }
            return included ? builder.Build() : null;
        }

        MapTools.MarkerClickListener _markerClickListener;
        /// <summary>
        /// Adds one marker for each point in the full array, not the filtered list, and records
        /// each marker id in the shared click listener.
        /// </summary>
        private void SetUpPoisOnMap(GoogleMap _map)
        {
            if (_markerClickListener == null)
            {
                _markerClickListener = new MapTools.MarkerClickListener();
            }

            if (itemsPOIs != null)
            {
                List<POI> POIs = new List<POI>(itemsPOIs);
                foreach (POI poi in POIs)
                {
                    MarkerOptions markerOpt = new MarkerOptions();
                    markerOpt.SetPosition(new LatLng(poi.lat, poi.lon));
                    markerOpt.SetTitle(poi.title);
                    // Only points with content get a snippet line in their info window.
                    if (poi.content != null && poi.content.Length > 0)
                    {
                        markerOpt.SetSnippet("Ouvrir la fiche");
                    }

                    if (poi.GetIconPath() != null)
                    {
                        markerOpt.InvokeIcon(BitmapDescriptorFactory.FromPath(poi.GetIconPath()));
                    }
                    else
                    {
                        // Without an icon path, the default marker is tinted with hue 210 degrees.
                        markerOpt.InvokeIcon(BitmapDescriptorFactory.DefaultMarker(210));
                    }

                    Marker marker = _map.AddMarker(markerOpt);

                    // A point with content is stored under its marker id; others are stored with
                    // null. Any earlier entry for the same id is removed first, so the new one
                    // replaces it.
                    if (poi.content != null && poi.content.Length > 0)
                    {
                        if (_markerClickListener.markers.ContainsKey(marker.Id))
                        {
                            _markerClickListener.markers.Remove(marker.Id);
                        }
                        _markerClickListener.markers.Add(marker.Id, poi);
                    }
                    else
                    {
                        if (_markerClickListener.markers.ContainsKey(marker.Id))
                        {
                            _markerClickListener.markers.Remove(marker.Id);
                        }
                        _markerClickListener.markers.Add(marker.Id, null);
                    }
                }
            }

            _map.SetOnInfoWindowClickListener(_markerClickListener);
        }

        /// <summary>
        /// Adds one marker for each filtered walk. All of them share one icon file from the icon
        /// folder and the same snippet, and each is recorded by marker id in the listener's walk
        /// table.
        /// </summary>
        private void SetUpBaladesOnMap(GoogleMap _map)
        {
            List<Balade> Balades = new List<Balade>(searchItemsBalades);

            if (_markerClickListener == null)
            {
                _markerClickListener = new MapTools.MarkerClickListener();
            }

            foreach (Balade balade in Balades)
            {
                MarkerOptions markerOpt = new MarkerOptions();
                markerOpt.SetPosition(new LatLng(balade.latitude, balade.longitude));
                markerOpt.SetTitle(balade.title);
                markerOpt.SetSnippet("Ouvrir la fiche");

                markerOpt.InvokeIcon(BitmapDescriptorFactory.FromPath(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), this.Resources.GetString(Resource.String.cyronia_marker))));

                Marker marker = _map.AddMarker(markerOpt);

                if (_markerClickListener.markersBalade.ContainsKey(marker.Id))
                {
                    _markerClickListener.markersBalade.Remove(marker.Id);
                }
                _markerClickListener.markersBalade.Add(marker.Id, balade);
            }

            _map.SetOnInfoWindowClickListener(_markerClickListener);
        }

        /// <summary>
        /// Runs on every resume; the handlers are attached once per view of this fragment.
        /// </summary>
        View _mapButtonsView;
        private void SetUpMapButton()
        {
            // A recreated view brings new buttons with no handlers, so the reference check wires
            // them once more. An unchanged view is skipped, so handlers do not pile up.
            if (_mapButtonsView != View)
            {
                _mapButtonsView = View;
                var button2D = this.Activity.FindViewById<widgetImageButtonCustomisable>(Resource.Id.button2Dmap);
                if (button2D != null)
                {
                    button2D.Click += ((object sender, EventArgs e) =>
                    {
                        widgetImageButtonCustomisable toggle = sender as widgetImageButtonCustomisable;

                        // Checked is read at click time and passed on as the selected state.
                        On2DMapClicked(toggle.Checked);
                    });
                }

                var button3D = this.Activity.FindViewById<widgetImageButtonCustomisable>(Resource.Id.button3Dmap);
                if (button3D != null)
                {
                    button3D.Click += ((object sender, EventArgs e) =>
                    {
                        widgetImageButtonCustomisable toggle = sender as widgetImageButtonCustomisable;

                        On3DMapClicked(toggle.Checked);
                    });
                }
            }

        }

        /// <summary>
        /// Only a press that leaves the 2D toggle checked opens the map.
        /// </summary>
        public void On2DMapClicked(bool selected)
        {
            if (selected)
            {
                this.GotoMap2D();
            }
        }

        public void On3DMapClicked(bool selected)
        {
            this.GotoMap3D();
        }

        /// <summary>
        /// Single-toggle entry: on shows the 2D map, off returns to the list.
        /// </summary>
        public void OnMapClicked(bool selected)
        {
            if (selected)
            {
                this.GotoMap2D();
            }
            else
            {
                this.GotoFiche();
            }
        }

        /// <summary>
        /// Shows the list and hides both map frames and the map toolbar.
        /// </summary>
        private void GotoFiche()
        {
            var fichesLayout = this.Activity.FindViewById<ListView>(Resource.Id.itemsListView);
            if (fichesLayout != null)
            {
                fichesLayout.Visibility = ViewStates.Visible;
            }

            var mapLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.mapCurrentBaladeFrameLayout);
            if (mapLayout != null)
            {
                mapLayout.Visibility = ViewStates.Gone;
            }

            var map3DLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.map3DCurrentBaladeFrameLayout);
            if (map3DLayout != null)
            {
                map3DLayout.Visibility = ViewStates.Gone;
            }

            var map3DButtonsLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.map3DToolbar);
            if (map3DButtonsLayout != null)
            {
                map3DButtonsLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shows the 2D frame and toolbar, hides the list and the 3D frame, and sets the toggles to
        /// match. It then creates the fragment if needed and tries the setup at once; if the map is
        /// not ready yet, OnMapReady completes it.
        /// </summary>
        private void GotoMap2D()
        {
            var fichesLayout = this.Activity.FindViewById<ListView>(Resource.Id.itemsListView);
            if (fichesLayout != null)
            {
                fichesLayout.Visibility = ViewStates.Gone;
            }

            var mapLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.mapCurrentBaladeFrameLayout);
            if (mapLayout != null)
            {
                mapLayout.Visibility = ViewStates.Visible;
            }

            var map3DLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.map3DCurrentBaladeFrameLayout);
            if (map3DLayout != null)
            {
                map3DLayout.Visibility = ViewStates.Gone;
            }

            var map3DButtonsLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.map3DToolbar);
            if (map3DButtonsLayout != null)
            {
                map3DButtonsLayout.Visibility = ViewStates.Visible;
            }

            this.Activity.FindViewById<widgetImageButtonCustomisable>(Resource.Id.button2Dmap).Checked = true;
            this.Activity.FindViewById<widgetImageButtonCustomisable>(Resource.Id.button3Dmap).Checked = false;

            this.InitMap2DFragment();
            this.SetupMap2DIfNeeded();
        }

        /// <summary>
        /// Same as GotoMap2D, but shows the 3D frame and checks the 3D toggle.
        /// </summary>
        private void GotoMap3D()
        {
            var fichesLayout = this.Activity.FindViewById<ListView>(Resource.Id.itemsListView);
            if (fichesLayout != null)
            {
                fichesLayout.Visibility = ViewStates.Gone;
            }

            var mapLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.mapCurrentBaladeFrameLayout);
            if (mapLayout != null)
            {
                mapLayout.Visibility = ViewStates.Gone;
            }

            var map3DLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.map3DCurrentBaladeFrameLayout);
            if (map3DLayout != null)
            {
                map3DLayout.Visibility = ViewStates.Visible;
            }

            var map3DButtonsLayout = this.Activity.FindViewById<FrameLayout>(Resource.Id.map3DToolbar);
            if (map3DButtonsLayout != null)
            {
                map3DButtonsLayout.Visibility = ViewStates.Visible;
            }

            this.Activity.FindViewById<widgetImageButtonCustomisable>(Resource.Id.button2Dmap).Checked = false;
            this.Activity.FindViewById<widgetImageButtonCustomisable>(Resource.Id.button3Dmap).Checked = true;

            this.InitMap3DFragment();
            this.SetupMap3DIfNeeded();
        }


        #region ISearchListener implementation

        /// <summary>
        /// The search bar and advanced search are both shown, and no fixed title is given.
        /// </summary>
        public bool ShowSearch()
        {
            return true;
        }

        public bool ShowAdvancedSearch()
        {
            return true;
        }

        public string GetTitle()
        {
            return null;
        }

        /// <summary>
        /// Only a cleared box re-runs the filter, with the empty text; typed text waits for submit.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            if (newText == null || newText.Length == 0)
            {
                return OnQueryTextSubmit(newText);
            }
            return true;
        }

        /// <summary>
        /// Logs the query as an analytics event and rebuilds both search lists from the full
        /// arrays, then rebuilds the list view. A null or empty full array leaves its search list
        /// as it was.
        /// </summary>
        public bool OnQueryTextSubmit(string query)
        {
            //GA tracking
            GoogleAnalytics analytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
            Tracker tracker = analytics.NewTracker(Customisation.Config("GA_KEY"));

            HitBuilders.EventBuilder builder = new HitBuilders.EventBuilder();
            builder.SetCategory("UI").SetAction("Search").SetLabel(query);
            tracker.Send(builder.Build());

            if (itemsBalades != null)
            {
                if (itemsBalades.Length > 0)
                {
                    // Null entries are dropped; the rest are matched by MainActivity and ordered
                    // by the current sort key.
                    var baladesFiltered = from item in itemsBalades
                                          where item != null && MainActivity.CompareBalade(item, query)
                                          select item;
                    this.searchItemsBalades = baladesFiltered.OrderBy(p => p.dynamicSort()).ToList();
                }
            }

            if (itemsPOIs != null)
            {
                if (itemsPOIs.Length > 0)
                {
                    var poiFiltered = from item in itemsPOIs
                                      where item != null && MainActivity.ComparePOI(item, query)
                                      orderby item.distance
                                          select item;

                    // Enumerable.OrderBy is stable, so points with equal sort keys keep the
                    // distance order from the query.
                    this.searchItemsPOIs = poiFiltered.OrderBy(p => p.dynamicSort()).ToList();
                }
            }


            MainActivity.OnEndFiltering();

            CreateList();

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Keys are returned as object, so OrderBy compares them with the default comparer, and each
    /// key type must be comparable with the others in the same list.
    /// </summary>
    public static class SortExtension
    {
        /// <summary>
        /// For points, the name, difficulty and duration modes all sort by title, the distance mode
        /// by distance, and any other mode by short title.
        /// </summary>
        public static object dynamicSort(this POI p)
        {

            switch(MainActivity.sortMode)
            {
            case MainActivity.SORT_MODE.NAME:
                    return p.title;
            case MainActivity.SORT_MODE.DISTANCE:
                    return p.distance;
            case MainActivity.SORT_MODE.DIFFICULTE:
                    return p.title;
            case MainActivity.SORT_MODE.DUREE:
                    return p.title;
            default:
                    return p.shortTitle;
            }
        }
        /// <summary>
        /// For walks, the name mode and any other mode sort by short title; the difficulty and
        /// duration modes use the matching route fields.
        /// </summary>
        public static object dynamicSort(this Balade p)
        {
            switch (MainActivity.sortMode)
            {
                case MainActivity.SORT_MODE.NAME:
                    return p.shortTitle;
                case MainActivity.SORT_MODE.DISTANCE:
                    return p.distance;
                case MainActivity.SORT_MODE.DIFFICULTE:
                    return p.caracteristiques_parcours_niveau_unique;
                case MainActivity.SORT_MODE.DUREE:
                    return p.caracteristiques_parcours_duree;
                default:
                    return p.shortTitle;
            }
        }
    }
}
