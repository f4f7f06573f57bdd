/*
 * Shows the detail page of one POI and lets the user switch between a text sheet, a flat map and a
 * tilted map. SetPOI supplies the POI, and OnResume renders it: it fills the title, labels,
 * gallery, rating and practical-info rows from the POI and the database, then shows the sheet.
 * Most click handlers are attached only on the first resume of a given page view, which
 * _clicksView tracks, while the favourite button swaps its handler after every change. The two map
 * fragments replace one another, and OnMapReady, called back by the fragment created last, places
 * the marker and camera. Many user actions also send an analytics event labelled with the POI
 * title.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;
using Android.Graphics;
using Android.Util;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System.Web;
using Android.Graphics.Drawables;
using Android.Net;
using System.Security.Cryptography.X509Certificates;
using UrlImageViewHelper;

namespace telverio
{
	/// <summary>
	/// Registered with the main activity as its map listener and search callback while resumed; the
	/// search and query methods at the end do nothing.
	/// </summary>
	public class FragmentFichePOI : SBFragment, IOnCompleteMapListener, IClickMapListener, ISearchListener, SearchView.IOnQueryTextListener
	{
		/// <summary>
		/// Set by SetPOI and read by every fill, map and handler method; the handlers read it when
		/// clicked, not when attached, so they see whichever POI is current.
		/// </summary>
		private POI _currentPOI = null;

		/// <summary>
		/// Stays null until the 2D fragment's map is available; its being null is what lets
		/// SetupMap2DIfNeeded place the marker just once per fragment.
		/// </summary>
		private GoogleMap _map2D;
		private MapFragment2DWithCallBack _map2DFragment;

		/// <summary>
		/// At most one of the two map fragments is kept: creating one detaches and disposes the
		/// other and clears both its fields.
		/// </summary>
		private MapFragment3DWithCallBack _map3DFragment;
		private GoogleMap _map3D;

		/// <summary>
		/// The container given to OnCreateView; every view lookup in this class searches it rather
		/// than the inflated view, and OnDestroy recycles its bitmaps.
		/// </summary>
		ViewGroup _container;
		/// <summary>
		/// The page view whose buttons have their click handlers: OnResume sets it once they are
		/// attached, so a later resume of the same view attaches none again.
		/// </summary>
		View _clicksView;
		public FragmentFichePOI ()
		{
		}

		/// <summary>
		/// Keeps the container for later lookups and passes the inflated view to UITools.ChangeFont
		/// with the shared font.
		/// </summary>
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			_container = container;
			// attachToRoot is false, so the framework adds the returned view to the container
			// itself.
			View view = inflater.Inflate (Resource.Layout.fichePOI, container, false);
			UITools.ChangeFont (Activity, view, MainActivity.HelveticaFont);

			return view;
		}

		/// <summary>
		/// Recycles the bitmaps under the stored container once the fragment is destroyed.
		/// </summary>
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			UITools.RecyclesBitmaps (_container);
		}

		/// <summary>
		/// Only stores the POI; nothing is redrawn until the next OnResume.
		/// </summary>
		public void SetPOI (POI p)
		{
			_currentPOI = p;
		}


		/// <summary>
		/// Order matters: the fill and set-up calls compare _clicksView with View before it is
		/// updated at the end, so guarded handlers are attached only while it still holds null or
		/// an older view.
		/// </summary>
		public override void OnResume ()
		{
			base.OnResume ();

			// Not awaited, so SetNote below reads poi.note as it stands at this point.
			VersionManager.Instance.AskForPOINoteAsync (_currentPOI);
			MainActivity.mainActivity.ChangeBarMode (MainActivity.BAR_MODE.SEARCH_MODE);
			MainActivity.mainActivity.mapListener = this;
			MainActivity.mainActivity.RegisterSearchCallback (this);
			SetTitle (_currentPOI);
			FillLabels (_currentPOI);
			CreateGallery (_currentPOI);
			SetParams (_currentPOI);

			SetUpMapButton ();
			SetUpFavouriteButton ();

			// Each resume starts on the text sheet, hiding any map that was open.
			GotoFiche ();

			// The share button may be absent from the layout; its handler is added once per page
			// view so repeated resumes do not stack copies.
			if (_clicksView != View && _container.FindViewById(Resource.Id.buttonShare) != null) {
				_container.FindViewById<ImageButton> (Resource.Id.buttonShare).Click += delegate {
					
					//Google Analytics
					Tracker t = GoogleAnalytics.GetInstance (MainActivity.mainActivity).NewTracker (Customisation.Config("GA_KEY"));
					// Each analytics event gets a new tracker built from the configured key, with
					// category UI, an action naming the step and the POI title as label.
					t.Send (new HitBuilders.EventBuilder ()
						.SetCategory ("UI")
						.SetAction ("Share POI")
						.SetLabel (_currentPOI.title)
						.Build ());
					Intent sharingIntent = new Intent(Intent.ActionSend);
					sharingIntent.SetType ("text/plain");
					// This flag lets the activity started from the chooser be cleared when the
					// task is reset from the launcher.
					sharingIntent.AddFlags (ActivityFlags.ClearWhenTaskReset);
					// Subject and body come from config templates formatted with the short title
					// as argument {0}; the chooser title is also read from config.
					sharingIntent.PutExtra (Intent.ExtraSubject, string.Format (Customisation.Config ("Share_POI_lite"), _currentPOI.shortTitle));
					sharingIntent.PutExtra (Intent.ExtraText, string.Format (Customisation.Config ("Share_POI"), _currentPOI.shortTitle));
					Activity.StartActivity (Intent.CreateChooser (sharingIntent, Customisation.Config("SharePOI")));
				};
			}
			// Recorded last, after every guarded attach here and in the methods called above.
			_clicksView = View;
		}

		/// <summary>
		/// Called on each resume and after each favourite change, so the image and handler follow
		/// the POI's current favourite state. Removing before adding keeps at most one copy of each
		/// handler, since removing a handler that is not attached does nothing.
		/// </summary>
		private void SetUpFavouriteButton(){
			ImageButton button = (ImageButton)_container.FindViewById ( Resource.Id.buttonFav );

			if (button != null) {
				button.SetBackgroundColor (new Color (0, 0, 0, 0));
				if (_currentPOI.IsOneOfMyFavourite) {
					UITools.SetImage ( button, GetString(Resource.String.FavPOIOff));
					button.Click -= RemoveFromFavourite;
					button.Click += RemoveFromFavourite;
				} else {
					UITools.SetImage ( button, GetString(Resource.String.FavPOIOn));
					button.Click -= AddToFavourite;
					button.Click += AddToFavourite;
				}
			} 
		}

		/// <summary>
		/// Only asks for confirmation; nothing changes unless the positive button runs
		/// OkAddFavClicked.
		/// </summary>
		private void AddToFavourite(object sender,EventArgs args){
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			builder.SetIconAttribute (Android.Resource.Attribute.AlertDialogIcon);
			builder.SetTitle (GetString(Resource.String.add_to_favourite));
			builder.SetPositiveButton (GetString(Resource.String.dialog_ok), OkAddFavClicked);
			builder.SetNegativeButton (GetString(Resource.String.dialog_cancel), CancelClicked);
			Dialog dialog = builder.Create();
			dialog.Show();
		}

		/// <summary>
		/// Drops the add handler before saving, so the SetUpFavouriteButton call at the end can
		/// attach the remove handler in its place once the POI reads as a favourite.
		/// </summary>
		private void OkAddFavClicked(object sender, DialogClickEventArgs e){
			ImageButton button = (ImageButton)_container.FindViewById ( Resource.Id.buttonFav );
			button.Click -= AddToFavourite;
			DatabaseManager.Instance.AddPOIToFavourites (_currentPOI);


			//Google Analytics
			Tracker t = GoogleAnalytics.GetInstance (MainActivity.mainActivity).NewTracker (Customisation.Config("GA_KEY"));
			t.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("Add POI To Favourite")
				.SetLabel (_currentPOI.title)
				.Build ());

			SetUpFavouriteButton ();
		}

		/// <summary>
		/// The negative button needs a handler, but cancelling leaves the favourite state
		/// unchanged.
		/// </summary>
		private void CancelClicked(object sender, DialogClickEventArgs e){
			
		}

		/// <summary>
		/// Same confirmation pattern as AddToFavourite, with the remove title and OkRemFavClicked
		/// on the positive button.
		/// </summary>
		private void RemoveFromFavourite(object sender,EventArgs args){
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
			builder.SetIconAttribute (Android.Resource.Attribute.AlertDialogIcon);
			builder.SetTitle (GetString(Resource.String.remove_from_favourite));
			builder.SetPositiveButton (GetString(Resource.String.dialog_ok), OkRemFavClicked);
			builder.SetNegativeButton (GetString(Resource.String.dialog_cancel), CancelClicked);
			Dialog dialog = builder.Create();
			dialog.Show();
		}

		/// <summary>
		/// Mirror of OkAddFavClicked: drops the remove handler, deletes the favourite, logs the
		/// event and rebuilds the button.
		/// </summary>
		private void OkRemFavClicked(object sender, DialogClickEventArgs e){
			ImageButton button = (ImageButton)_container.FindViewById ( Resource.Id.buttonFav );
			button.Click -= RemoveFromFavourite;
			DatabaseManager.Instance.RemovePOIFromFavourites (_currentPOI);

			//Google Analytics
			Tracker t = GoogleAnalytics.GetInstance (MainActivity.mainActivity).NewTracker (Customisation.Config("GA_KEY"));
			t.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("Remove POI To Favourite")
				.SetLabel (_currentPOI.title)
				.Build ());

			SetUpFavouriteButton ();
		}

		/// <summary>
		/// Each toggle opens its own map; GotoMap2D and GotoMap3D then set both toggles' Checked
		/// states so the two behave as a pair.
		/// </summary>
		private void SetUpMapButton(){
			widgetImageButtonCustomisable button2D = _container.FindViewById<widgetImageButtonCustomisable> (Resource.Id.buttonMap2D);
			if (button2D != null && _clicksView != View) {
				button2D.Click += (sender, e) => {
					widgetImageButtonCustomisable toggle = sender as widgetImageButtonCustomisable;
					On2DMapClicked (toggle.Checked);
				};
			}
			widgetImageButtonCustomisable button3D = _container.FindViewById<widgetImageButtonCustomisable> (Resource.Id.buttonMap3D);
			if (button3D != null && _clicksView != View) {
				button3D.Click += (sender, e) => {
					widgetImageButtonCustomisable toggle = sender as widgetImageButtonCustomisable;
					On3DMapClicked (toggle.Checked);
				};
			}
		}

		public void On3DMapClicked(bool selected){
			GotoMap3D ();
		}
		public void On2DMapClicked(bool selected){
			GotoMap2D ();
		}
		/// <summary>
		/// A true selected opens the flat map, and false returns to the text sheet.
		/// </summary>
		public void OnMapClicked(bool selected){
			if (selected) {
				GotoMap2D ();
			} else {
				GotoFiche ();
			}
		}

		/// <summary>
		/// Shows one mode at a time: the sheet becomes visible while both map containers and the
		/// outer map container are hidden. Each lookup is skipped when the layout lacks that view,
		/// and a null POI leaves the screen as it is.
		/// </summary>
		private void GotoFiche(){
			if (_currentPOI == null) {
				return;
			}
			//Google Analytics
			Tracker t = GoogleAnalytics.GetInstance (MainActivity.mainActivity).NewTracker (Customisation.Config("GA_KEY"));
			t.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("No Map")
				.SetLabel (_currentPOI.title)
				.Build ());

			ScrollView fiche = _container.FindViewById<ScrollView> (Resource.Id.scrollViewFichePOI);
			if (fiche != null) {
				fiche.Visibility = ViewStates.Visible;
			}

			FrameLayout map2DCont = _container.FindViewById<FrameLayout> (Resource.Id.map2DContainer);
			if (map2DCont != null) {
				map2DCont.Visibility = ViewStates.Gone;
			}

			FrameLayout map3DCont = _container.FindViewById<FrameLayout> (Resource.Id.map3Dcontainer);
			if (map3DCont != null) {
				map3DCont.Visibility = ViewStates.Gone;
			}


			FrameLayout dashContainer = _container.FindViewById<FrameLayout> (Resource.Id.map3Dgeneralcontainer);
			if (dashContainer != null) {
				dashContainer.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Hides the sheet and the 3D container, shows the 2D container and the outer container,
		/// and checks only the 2D toggle. It then creates the fragment if absent and tries to set
		/// up its map at once; when the map is not ready yet, OnMapReady finishes the job.
		/// </summary>
		private void GotoMap2D(){

			if (_currentPOI == null) {
				return;
			}

			Tracker t = GoogleAnalytics.GetInstance (MainActivity.mainActivity).NewTracker (Customisation.Config("GA_KEY"));
			t.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("Map 2D")
				.SetLabel (_currentPOI.title)
				.Build ());

			ScrollView fiche = _container.FindViewById<ScrollView> (Resource.Id.scrollViewFichePOI);
			if (fiche != null) {
				fiche.Visibility = ViewStates.Gone;
			}

			FrameLayout map2DCont = _container.FindViewById<FrameLayout> (Resource.Id.map2DContainer);
			if (map2DCont != null) {
				map2DCont.Visibility = ViewStates.Visible;
			}

			FrameLayout map3DCont = _container.FindViewById<FrameLayout> (Resource.Id.map3Dcontainer);
			if (map3DCont != null) {
				map3DCont.Visibility = ViewStates.Gone;
			}

			FrameLayout dashContainer = _container.FindViewById<FrameLayout> (Resource.Id.map3Dgeneralcontainer);
			if (dashContainer != null) {
				dashContainer.Visibility = ViewStates.Visible;
			}

			(_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.buttonMap2D)).Checked = true;
			(_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.buttonMap3D)).Checked = false;

			InitMap2DFragment ();
			SetupMap2DIfNeeded ();
		}


		/// <summary>
		/// Mirror of GotoMap2D for the 3D container and toggle, creating the 3D fragment and
		/// setting up its map in the same two steps.
		/// </summary>
		private void GotoMap3D(){
			if (_currentPOI == null) {
				return;
			}

			Tracker t = GoogleAnalytics.GetInstance (MainActivity.mainActivity).NewTracker (Customisation.Config("GA_KEY"));
			t.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("Map 3D")
				.SetLabel (_currentPOI.title)
				.Build ());


			ScrollView fiche = _container.FindViewById<ScrollView> (Resource.Id.scrollViewFichePOI);
			if (fiche != null) {
				fiche.Visibility = ViewStates.Gone;
			}

			FrameLayout map2DCont = _container.FindViewById<FrameLayout> (Resource.Id.map2DContainer);
			if (map2DCont != null) {
				map2DCont.Visibility = ViewStates.Gone;
			}

			FrameLayout map3DCont = _container.FindViewById<FrameLayout> (Resource.Id.map3Dcontainer);
			if (map3DCont != null) {
				map3DCont.Visibility = ViewStates.Visible;
			}

			FrameLayout dashContainer = _container.FindViewById<FrameLayout> (Resource.Id.map3Dgeneralcontainer);
			if (dashContainer != null) {
				dashContainer.Visibility = ViewStates.Visible;
			}

			(_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.buttonMap2D)).Checked = false;
			(_container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.buttonMap3D)).Checked = true;
			InitMap3DFragment ();

			SetupMap3DIfNeeded ();
		}

		/// <summary>
		/// Records which fragment was created most recently, so OnMapReady knows which map to set
		/// up.
		/// </summary>
		private enum OPENING_MAP_MODE{
			Map2D,
			Map3D
		}

		private OPENING_MAP_MODE opening_map_mode;

		/// <summary>
		/// Runs only when no 2D fragment exists, so repeated taps reuse the same one. In the same
		/// transaction the 3D fragment is detached and disposed and _map3D is cleared, so going
		/// back to 3D later builds a fresh fragment and places its marker again.
		/// </summary>
		private void InitMap2DFragment(){
			if (_map2DFragment == null) {
				GoogleMapOptions options = new GoogleMapOptions ()
					.InvokeMapType (GoogleMap.MapTypeNormal)
					.InvokeZoomControlsEnabled (false)
					.InvokeCompassEnabled (true);
				FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction ();
				opening_map_mode = OPENING_MAP_MODE.Map2D;
				_map2DFragment = new MapFragment2DWithCallBack ();
				_map2DFragment.mListener = this;

				if (_map3DFragment != null) {
					fragmentTransaction.Detach (_map3DFragment);
					_map3DFragment.Dispose ();
					_map3DFragment = null;
					_map3D = null;
				}

				// Fragment transactions commit asynchronously, so the map is usually not available
				// yet when SetupMap2DIfNeeded runs right after GotoMap2D calls this.
				fragmentTransaction.Add (Resource.Id.map2DContainer, _map2DFragment, "map");
				fragmentTransaction.Commit ();
			}
		}

		/// <summary>
		/// Same pattern as InitMap2DFragment, swapping the roles of the two fragments and using the
		/// 3D container and tag.
		/// </summary>
		private void InitMap3DFragment(){
			if (_map3DFragment == null) {
				GoogleMapOptions options = new GoogleMapOptions ()
					.InvokeMapType (GoogleMap.MapTypeHybrid)
					.InvokeZoomControlsEnabled (false)
					.InvokeCompassEnabled (true);
				FragmentTransaction fragmentTransaction = FragmentManager.BeginTransaction ();
				_map3DFragment = new MapFragment3DWithCallBack ();
				_map3DFragment.mListener = this;
				opening_map_mode = OPENING_MAP_MODE.Map3D;
				if (_map2DFragment != null) {
					fragmentTransaction.Detach (_map2DFragment);
					_map2DFragment.Dispose ();
					_map2DFragment = null;
					_map2D = null;
				}
				fragmentTransaction.Add (Resource.Id.map3Dcontainer, _map3DFragment, "map3D");
				fragmentTransaction.Commit ();
			}
		}

		/// <summary>
		/// Called back through mListener once a fragment's map is available; opening_map_mode
		/// chooses the setup that matches the fragment created most recently.
		/// </summary>
		public void OnMapReady(){
			if (opening_map_mode == OPENING_MAP_MODE.Map2D) {
				SetupMap2DIfNeeded ();
			} else {
				SetupMap3DIfNeeded ();

			}
		}

		/// <summary>
		/// Runs the camera setup only the first time a map is obtained from the current fragment.
		/// While the fragment's Map is still null, _map2D stays null, so a later call can try
		/// again.
		/// </summary>
		private void SetupMap2DIfNeeded(){
			if (_map2DFragment == null) {
				return;
			}
			if (_map2D == null) {
				_map2D = _map2DFragment.Map;
				if (_map2D != null) {
					SetUpMap2DCamera (_map2D);
				}
			}

		}
			

		/// <summary>
		/// Places one marker at the POI coordinates, using the POI's icon file when it has one and
		/// otherwise the default pin at hue 180, then jumps without animation to zoom 15, about
		/// street level.
		/// </summary>
		void SetUpMap2DCamera(GoogleMap _map){
			LatLng p = new LatLng (_currentPOI.lat,_currentPOI.lon);
			MarkerOptions marker = new MarkerOptions ();
			marker.SetPosition (p);
			marker.SetTitle (_currentPOI.title);
			if (_currentPOI.GetIconPath () != null) {
				marker.InvokeIcon (BitmapDescriptorFactory.FromPath (_currentPOI.GetIconPath ()));
			} else {
				marker.InvokeIcon (BitmapDescriptorFactory.DefaultMarker (180f));
			}

			_map.AddMarker (marker);
			CameraUpdate camera = CameraUpdateFactory.NewLatLngZoom(p,15f);
			_map.MoveCamera (camera);
		}

		/// <summary>
		/// Places the same marker as the 2D version, then animates to zoom 18 with a bearing of 155
		/// degrees and a 65 degree tilt, giving an oblique close-up.
		/// </summary>
		void SetUpMap3DCamera(GoogleMap _map){
			LatLng coordinates = new LatLng (_currentPOI.lat,_currentPOI.lon);
			MarkerOptions marker = new MarkerOptions ();
			marker.SetPosition (coordinates);
			marker.SetTitle (_currentPOI.title);
			if (_currentPOI.GetIconPath () != null) {
				marker.InvokeIcon (BitmapDescriptorFactory.FromPath (_currentPOI.GetIconPath ()));
			} else {
				marker.InvokeIcon (BitmapDescriptorFactory.DefaultMarker (180f));
			}

			_map.AddMarker (marker);

			CameraPosition.Builder builder = CameraPosition.InvokeBuilder ();
			builder.Target (coordinates);
			builder.Zoom (18f);
			builder.Bearing (155f);
			builder.Tilt (65f);
			CameraPosition cameraPosition = builder.Build ();
			_map.AnimateCamera (CameraUpdateFactory.NewCameraPosition (cameraPosition));
		}

		/// <summary>
		/// Same first-time rule as SetupMap2DIfNeeded, applied to the 3D fragment and _map3D.
		/// </summary>
		private void SetupMap3DIfNeeded(){
			if (_map3DFragment == null) {
				return;
			}
			if (_map3D == null) {
				_map3D = _map3DFragment.Map;
				if (_map3D != null) {
					SetUpMap3DCamera (_map3D);
				}
			}
		}

		/// <summary>
		/// The title colour is applied only when the config string is non-empty; Color.ParseColor
		/// takes forms such as "#FF0000". FillLabels repeats this same step.
		/// </summary>
		private void SetTitle(POI poi){
			if (poi == null) {
				System.Console.WriteLine("################ POI is Null #################");
				return;
			}

			TextView textVTitle = _container.FindViewById<TextView>(Resource.Id.FichePOITitle);
			if (textVTitle != null) {
				textVTitle.Text = poi.title;
				string colorString = Customisation.Config("ItemFicheTitleColor");
				if (colorString != null && colorString.Length > 0) {
					textVTitle.SetTextColor (Color.ParseColor (colorString));
				}
			}
		}

		/// <summary>
		/// Loads the POI's illustrations from the database and binds them to the gallery in big
		/// mode. The tap handler, attached once per page view, opens the tapped illustration
		/// through the hosting activity, which must implement OnIllustrationSelectedListener.
		/// </summary>
		private void CreateGallery(POI poi){

			if (poi == null) {
				return;
			}

			List<Illustration> illustrations = DatabaseManager.Instance.GetIllustrationsOfPOI (poi);

			Gallery g = _container.FindViewById<Gallery>(Resource.Id.gallery);
			ImageAdapter adapter = new ImageAdapter (Activity);
			adapter.big = true;
			adapter.SetIllustrations (illustrations);

			if (g == null) {
				return;
			}

			g.Adapter = adapter;
			if (_clicksView != View) {
				g.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs args) {

					// Ignores a position past the end of the list the handler captured.
					if (illustrations.Count > args.Position) {
						Illustration illu = illustrations [args.Position];

						FragmentIllustration.OnIllustrationSelectedListener listener;
						try
						{
							// A failed cast is rethrown with the activity's name, saying which
							// interface it must implement.
							listener = (FragmentIllustration.OnIllustrationSelectedListener) Activity;
						}
						catch (System.SystemException e)
						{
							throw new System.SystemException(Activity.ToString()
								+ " must implement OnIllustrationSelectedListener " + e.ToString());
						}
						listener.OpenIllustrationFragment (illu);
					}
				};
			}
			g.SetSpacing (LayoutConstants.SPACE_BETWEEN_ELEMENTS_IN_GALLERY);

		}

		/// <summary>
		/// Fills the thumbnail, title, decoded content and the street, postcode and town lines;
		/// each view missing from the layout is skipped.
		/// </summary>
		private void FillLabels(POI poi){
			if (poi == null) {
				return;
			}
			ImageView img = _container.FindViewById<ImageView>(Resource.Id.illustration);

			if (img != null) {
				SetThumbnail(img, poi);
			}

			TextView textVTitle = _container.FindViewById<TextView>(Resource.Id.FichePOITitle);
			if (textVTitle != null) {
				textVTitle.Text = poi.title;
				string colorString = Customisation.Config("ItemFicheTitleColor");
				if (colorString != null && colorString.Length > 0) {
					textVTitle.SetTextColor (Color.ParseColor (colorString));
				}
			}

			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIWikitext);
			if (textV != null) {
				// The content is HTML-decoded, so entities like "&amp;" show as "&".
				// SetDescription later replaces this text.
				textV.Text = HttpUtility.HtmlDecode(poi.content);
			}

			TextView textVRue = _container.FindViewById<TextView>(Resource.Id.FichePOIGeoRue);
			if (textVRue != null) {
				textVRue.Text = poi.georeferencement_rue;
			}


			TextView textVCP = _container.FindViewById<TextView>(Resource.Id.FichePOIGeoCP);
			if (textVCP != null) {
				textVCP.Text = poi.georeferencement_cp;
			}

			TextView textVVille = _container.FindViewById<TextView>(Resource.Id.FichePOIGeoVille);
			if (textVVille != null) {
				textVVille.Text = poi.georeferencement_ville;
			}
		}

		/// <summary>
		/// Without a miniature, an empty URL is passed along with the default icon. FitXy stretches
		/// the image to the view's bounds, ignoring its aspect ratio.
		/// </summary>
		private void SetThumbnail(ImageView img, POI poi){
			if (poi == null) {
				return;
			}

			if (poi.illustration_image_miniature == null) {
				img.SetUrlDrawable(string.Empty,MainActivity.default_icon);
			} else {
				img.SetUrlDrawable(poi.illustration_image_miniature.uri,MainActivity.default_icon);
			}

			img.SetScaleType (ImageView.ScaleType.FitXy);
		}
			
		/// <summary>
		/// Fills the rating and each practical-info row; a row whose field is empty ends up hidden
		/// through SetLabelNullable.
		/// </summary>
		private void SetParams(POI poi){
			if (poi == null) {
				return;
			}
			SetNote (poi,poi.note);
			SetInfosPratiquesSiteWeb (poi);
			SetInfosPratiquesHoraires (poi);
			SetInfosPratiquesTelephone (poi);
			SetInfosPratiquesApplication (poi);
			SetInfosPratiquesEmail (poi);
			SetInfosPratiquesTarifs (poi);
			SetDescription (poi);
		}

		/// <summary>
		/// A negative note leaves the widget as it was. The tap handler that opens the comment page
		/// is attached once per page view.
		/// </summary>
		private void SetNote(POI p,int note){
			widgetIconNote l = _container.FindViewById<widgetIconNote> (Resource.Id.note);
			if (l != null) {


				if (note >= 0) {
					l.SetNote (note);
				}
				if (_clicksView != View) {
					l.Click += (sender, e) => {
						OpenNotePopup();
					};
				}
			}
		}
			
		/// <summary>
		/// Requires the hosting activity to implement OnCommentSelectedListener, which then opens
		/// the comment page for the current POI.
		/// </summary>
		private void OpenNotePopup(){
			FragmentComment.OnCommentSelectedListener listener;
			try
			{
				listener = (FragmentComment.OnCommentSelectedListener) Activity;
			}
			catch (System.SystemException e)
			{
				throw new System.SystemException(Activity.ToString()
					+ " must implement OnIllustrationSelectedListener " + e.ToString());
			}
			listener.OpenCommentFragment(_currentPOI);
		}

		private void SetInfosPratiquesInternet(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIWebSite);
			View ln = _container.FindViewById(Resource.Id.FichePOIWebSep);
			SetLabelNullable (textV, p.informations_pratiques_internet, ln);
			if (textV != null && p.informations_pratiques_internet!=null && p.informations_pratiques_internet.Length > 0) {
				textV.Click += (sender, e) => {
					Intent intent = new Intent (Intent.ActionView);
					intent.SetData (Android.Net.Uri.Parse (p.informations_pratiques_internet.StartsWith ("https://") ? p.informations_pratiques_internet : "http://" + p.informations_pratiques_internet.Replace ("http://", string.Empty)));
					Activity.StartActivity (intent);
				};
			}
		}

		private void SetInfosPratiquesHoraires(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIHoraires);
			SetLabelNullable (textV, p.informations_pratiques_horaires, _container.FindViewById(Resource.Id.FichePOIHorairesSep));
		}

		private void SetInfosPratiquesTarifs(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOITarifs);
			SetLabelNullable (textV, p.informations_pratiques_tarif, _container.FindViewById(Resource.Id.FichePOITarifSep));
		}

		/// <summary>
		/// The dial action opens the dialer with the number filled in rather than placing a call.
		/// Dashes are removed, so "01-23-45" becomes "tel:012345".
		/// </summary>
		private void SetInfosPratiquesTelephone(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOITelephone);
			SetLabelNullable (textV, p.informations_pratiques_telephone, _container.FindViewById(Resource.Id.FichePOITelephoneSep));
			if (textV != null && p.informations_pratiques_telephone!=null && p.informations_pratiques_telephone.Length > 0 && _clicksView != View) {
				textV.Click += (sender, e) => {
					Intent intent = new Intent (Intent.ActionDial);
					intent.SetData (Android.Net.Uri.Parse ("tel:" + p.informations_pratiques_telephone.Replace ("-", string.Empty)));
					Activity.StartActivity (intent);
				};
			}
		}

		private void SetInfosPratiquesApplication(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIAppLink);
			SetLabelNullable (textV, p.informations_pratiques_lien_application, _container.FindViewById(Resource.Id.FichePOIAppLinkSep));
		}

		/// <summary>
		/// Shares its row and its address rule with SetInfosPratiquesInternet; here the handler is
		/// also limited to once per page view.
		/// </summary>
		private void SetInfosPratiquesSiteWeb(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIWebSite);
			View ln = _container.FindViewById(Resource.Id.FichePOIWebSep);
			SetLabelNullable (textV, p.informations_pratiques_internet, ln);
			// The browser action is attached only when a site is present, so empty rows stay
			// hidden and inert. An https address keeps its scheme.
			if (textV != null && p.informations_pratiques_internet!=null && p.informations_pratiques_internet.Length > 0 && _clicksView != View) {
				textV.Click += (sender, e) => {
					Intent intent = new Intent (Intent.ActionView);
					intent.SetData (Android.Net.Uri.Parse (p.informations_pratiques_internet.StartsWith ("https://") ? p.informations_pratiques_internet : "http://" + p.informations_pratiques_internet.Replace ("http://", string.Empty)));
					Activity.StartActivity (intent);
				};
			}
		}

		private void SetInfosPratiquesEmail(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIEmail);
			SetLabelNullable (textV, p.informations_pratiques_email, _container.FindViewById(Resource.Id.FichePOIEmailSep));
		}

		/// <summary>
		/// Line breaks become "&lt;br&gt;" so FromHtml keeps them, and ToString then keeps only the
		/// text, dropping any tags.
		/// </summary>
		private void SetDescription(POI p){
			TextView textV = _container.FindViewById<TextView>(Resource.Id.FichePOIWikitext);
			if (p.content != null) {
				// "\r\n" is replaced before "\n", so a Windows line break gives one "<br>", not
				// two. For example, "a\r\nb" becomes "a<br>b", which FromHtml turns into one line break.
				SetLabelNullable (textV, Html.FromHtml (p.content.Replace ("\r\n", "<br>").Replace ("\n", "<br>")).ToString ());
			}
		}

		/// <summary>
		/// Shows or hides a row according to its text. Null or empty text hides _parent when one is
		/// given, otherwise the text view's parent group, otherwise the text view itself. Non-empty
		/// text makes the same container visible again, so a row hidden for one POI reappears for
		/// the next.
		/// </summary>
		private void SetLabelNullable(TextView _textView,string _text,View _parent = null){
			if (_textView == null) {
				return;
			}
			// SetDescription passes no row, so an empty description hides the whole group that
			// holds the description view.
			if (_text == null || _text.Length == 0) {
				if (_parent == null) {
					if (_textView.Parent as ViewGroup != null) {
						(_textView.Parent as ViewGroup).Visibility = ViewStates.Gone;
					} else {
						_textView.Visibility = ViewStates.Gone;
					}
				} else {
					_parent.Visibility = ViewStates.Gone;
				}
			} else {
				if (_parent == null) {
					if (_textView.Parent as ViewGroup != null) {
						(_textView.Parent as ViewGroup).Visibility = ViewStates.Visible;
					}
				} else {
					_parent.Visibility = ViewStates.Visible;
				}
				_textView.Visibility = ViewStates.Visible;
				_textView.Text = _text;
			}
		}

		/// <summary>
		/// Both search flags are false for this page, and the query handlers below report every
		/// query event as handled without acting on it.
		/// </summary>
		public bool ShowSearch ()
		{
			return false;
		}

		public bool ShowAdvancedSearch ()
		{
			return false;
		}

		/// <summary>
		/// Returns null when no POI has been set.
		/// </summary>
		public string GetTitle() {
			if (_currentPOI != null) {
				return _currentPOI.title;
			}
			return null;
		}

		public bool OnQueryTextChange (string newText)
		{
			return true;
		}

		public bool OnQueryTextSubmit (string query)
		{
			return true;
		}
	}

}
