/*
 * Shows the user's favourite walks and places in one fragment container, one page at a time: the
 * favourites list, a walk page, a place page, a list of places or walks, an illustration, a
 * comment form or a comment list. The fragments call back through the listener interfaces this
 * activity implements. Those callbacks store the chosen walk or place in a field and attach the
 * matching page. Each list, walk or place attach records a mode, and OnResume reads that mode and
 * the stored fields to attach the same page again after resetting the layout. Most page changes
 * show a spinner, wait half a second on a worker task and then commit on the UI thread.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Gms.Analytics;

namespace telverio
{
	/// <summary>
	/// Orientation and screen-size changes are declared as handled by the activity itself, so
	/// Android does not recreate it on rotation, and the mode and selection fields below survive.
	/// </summary>
	[Activity (Label = "ActivityMesBalades", ScreenOrientation = ScreenOrientation.Portrait , ConfigurationChanges =(Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize))]			
	public class ActivityMesBalades : AutoRefreshActivity,OnItemSelectedListener,FragmentIllustration.OnIllustrationSelectedListener,FragmentComment.OnCommentSelectedListener,FragmentCommentList.OnCommentListSelectedListener
	{
		/// <summary>
		/// OnResume reads the current mode to decide which page to
		/// rebuild. MODE.PACK and MODE.SPONSOR have no case in this activity's OnResume.
		/// </summary>
		public enum MODE{PACK,BALADE,POI,LIST,SPONSOR,POIS,BALADES};

		/// <summary>
		/// Starts at PACK, the enum's zero value. The list, walk, place and list-of-items attaches
		/// set it only after their page is committed. Illustration and comment pages leave it
		/// unchanged, so a resume over one of them rebuilds the walk or place page beneath it.
		/// </summary>
		MODE _currenMode;
		/// <summary>
		/// Set by OnBaladeSelected and never cleared here. OnResume reads it for BALADE and for
		/// POIS (its pois list), and AttachFichePoiFragment sends an extra event whenever it is
		/// non-null.
		/// </summary>
		Balade _selectedBalade;
		/// <summary>
		/// Set by OnPOISelected. AttachFichePoiFragment labels its analytics event from this field
		/// rather than from its parameter, so the field has to be set before that method runs.
		/// </summary>
		POI _selectedPoi;
		/// <summary>
		/// Walk IDs of the last list committed by OpenListOfBalades, read only by OnResume's
		/// BALADES case.
		/// </summary>
		List<int> _balades;

		public MODE currenMode { get {return _currenMode;}}
		Balade SelectedBalade{ get{ return _selectedBalade;} }
		POI SelectedPoi{get{ return _selectedPoi;} }

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Builds a tracker from the configured key and sends one screen view named MesBalades
			// each time the activity is created.
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (this);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			tracker.SetScreenName( "MesBalades" );
			tracker.Send (new HitBuilders.ScreenViewBuilder ().Build());
			SetContentView (Resource.Layout.activity_mes_balades);
			RequestedOrientation = ScreenOrientation.Portrait;
			UIManager.Instance.SetCurrentUIEnvironnement (this);
			MainActivity.mainActivity.infoListener = null;
			// The bundle is passed on but not read, so the favourites list is rebuilt from the
			// database on every creation and the mode becomes LIST once the container is found.
			AttachSearchListItemFragment (bundle);
			UITools.ChangeFont (this,FindViewById (Android.Resource.Id.Content),MainActivity.HelveticaFont);
		}

		/// <summary>
		/// Each page in this activity is added to the back stack, and the list itself counts as one
		/// entry: attaching it clears the back stack first, and a resume replaces the top entry
		/// (a timed walk's page aside) instead of adding one. At two entries or fewer, Back
		/// rebuilds the favourites list from the database rather than popping, so the user never
		/// falls back to an empty container or to a list that still shows a removed favourite.
		/// </summary>
		public override void OnBackPressed ()
		{
			if (FragmentManager.BackStackEntryCount <= 2) {
				AttachSearchListItemFragment (null);
			} else {
				base.OnBackPressed();
			}
		}

		protected override void OnStart() {
			base.OnStart();
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (this);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			// Paired with ReportActivityStop in OnStop, so the analytics library sees when this
			// activity starts and stops.
			GoogleAnalytics.GetInstance(this).ReportActivityStart(this);
		}

		protected override void OnStop() {
			base.OnStop();
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (this);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			GoogleAnalytics.GetInstance(this).ReportActivityStop(this);
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// update Layout because of font
			SetContentView (Resource.Layout.activity_mes_balades);
			UIManager.Instance.SetCurrentUIEnvironnement (this);
			// The page shown before the pause is attached again below: its entry is taken off
			// first, so a resume does not add a second copy of it. While a timer runs, a walk page
			// is not taken off, as destroying it would stop the timer.
			if (!FragmentFicheBalade.isBaladeStarted || _currenMode != MODE.BALADE)
				FragmentManager.PopBackStackImmediate ();
			// Trace: with a place page shown and no timer running, the pop removes its entry and
			// AttachFichePoiFragment adds a fresh one, so the count stays the same. With a walk
			// timer running in BALADE mode, nothing is popped and a new walk page is added, so the
			// count grows by one. POIS rebuilds from the selected walk's pois, not from the list
			// first passed to OpenListOfPOIs, so it needs a selected walk.
			switch (currenMode) {
			case MODE.BALADE:
				AttachFicheBaladeFragment (_selectedBalade);
				break;
			case MODE.POI:
				AttachFichePoiFragment (_selectedPoi);
				break;
			case MODE.POIS:
				OpenListOfPOIs(_selectedBalade.pois);
				break;
			case MODE.LIST:
				AttachSearchListItemFragment (null);
				break;
			case MODE.BALADES:
				OpenListOfBalades (_balades);
				break;
			}
			// Forces a blocking collection of all generations on each resume.
			GC.Collect (GC.MaxGeneration);
		}

		#region OnItemSelectedListener implementation

		/// <summary>
		/// Runs on the UI thread, either from OnPOISelected's delayed action or directly from
		/// OnResume. It always sends Show POI, and it adds From Balade when a walk was selected
		/// earlier in this activity. The layout is reset first, and the page is added and the mode
		/// set to POI only when the container is found. CommitAllowingStateLoss lets the commit go
		/// through even after the activity's state has been saved.
		/// </summary>
		void AttachFichePoiFragment (POI p){
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			tracker.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("Show POI")
				.SetLabel (_selectedPoi.title)
				.Build ());
			if (_selectedBalade != null) {
				tracker.Send (new HitBuilders.EventBuilder ()
					.SetCategory ("UI")
					.SetAction ("From Balade")
					.SetLabel (_selectedPoi.title)
					.Build ());
			}
			SetContentView (Resource.Layout.activity_mes_balades);
			if (FindViewById (Resource.Id.fragContainerMesBalades) != null) {
				FragmentTransaction transaction = FragmentManager.BeginTransaction ();
				FragmentFichePOI poiFragment = new FragmentFichePOI { Arguments = new Bundle () };
				poiFragment.SetPOI (p);
				transaction.Replace (Resource.Id.fragContainerMesBalades, poiFragment);
				transaction.AddToBackStack (null);
				transaction.SetTransition (FragmentTransit.FragmentOpen);
				transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
				transaction.CommitAllowingStateLoss ();
				_currenMode = MODE.POI;
			}
		}

		/// <summary>
		/// Reads the favourite walk and place IDs from the database on each call, so a favourite
		/// removed on another page is gone when the list returns.
		/// </summary>
		void AttachSearchListItemFragment (Bundle savedInstanceState){
			SetContentView (Resource.Layout.activity_mes_balades);
			if (FindViewById (Resource.Id.fragContainerMesBalades) != null) {
				FragmentSearchItem searchFragment = new FragmentSearchItem ();
				int[] balades = DatabaseManager.Instance.GetMyFavouriteBaladesID ().ToArray ();
				int[] pois = DatabaseManager.Instance.GetMyFavouritePOIsID ().ToArray ();
				searchFragment.SetItems (balades, pois);
				// A null name with Inclusive pops the whole back stack, and the list is then added
				// as the only entry. For example, a stack of list, walk and place (three entries)
				// ends with one.
				FragmentManager.PopBackStack (null, PopBackStackFlags.Inclusive);
				FragmentTransaction transaction = FragmentManager.BeginTransaction ();
				transaction.Replace (Resource.Id.fragContainerMesBalades, searchFragment);
				transaction.AddToBackStack (null);
				transaction.SetTransition (FragmentTransit.FragmentOpen);
				transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
				// Plain Commit throws once the activity's state has been saved, so this path must
				// run before that point, unlike the other attaches here.
				transaction.Commit ();
				_currenMode = MODE.LIST;
			}
		}
		/// <summary>
		/// Unlike the place page, this method neither resets the layout nor checks for the
		/// container, and it commits at once, because its callers do any delaying. The event label
		/// reads _selectedBalade, which OnBaladeSelected sets first. The walk page is given no
		/// pack.
		/// </summary>
		void AttachFicheBaladeFragment (Balade b)
		{
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (MainActivity.mainActivity);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			tracker.Send (new HitBuilders.EventBuilder ()
				.SetCategory ("UI")
				.SetAction ("Show Balade")
				.SetLabel (_selectedBalade.shortTitle+" "+_selectedBalade.secondTitle)
				.Build ());
			FragmentTransaction transaction = FragmentManager.BeginTransaction ();
			FragmentFicheBalade fichBaladeFragment = new FragmentFicheBalade { Arguments = new Bundle () };
			fichBaladeFragment.SetBalade (b,null);
			transaction.Replace (Resource.Id.fragContainerMesBalades, fichBaladeFragment);
			transaction.AddToBackStack (null);
			transaction.SetTransition (FragmentTransit.FragmentOpen);
			transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
			transaction.CommitAllowingStateLoss ();
			_currenMode=MODE.BALADE;
		}

		void AttachFicheSponsorFragment (Sponsor s){
			ShowSpinner ("Chargement");
			// A thread-pool task sleeps 500 ms, then RunOnUiThread performs the fragment
			// transaction, since fragment changes must run on the UI thread. The other delayed
			// attaches in this class follow the same pattern.
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentFicheSponsor sponsorFragment = new FragmentFicheSponsor { Arguments = new Bundle () };
					sponsorFragment.SetSponsor (s);
					transaction.Replace (Resource.Id.fragContainerMesBalades, sponsorFragment);
					transaction.AddToBackStack( null );
					transaction.SetTransition(FragmentTransit.FragmentOpen);
					transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss();
					_currenMode=MODE.SPONSOR;
				}) );
			} );
		}
				

		public void OpenListOfPOIs (List<int> pois)
		{
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					// The page is added and the mode set to POIS only if the container exists when
					// the delayed action runs. Otherwise the mode keeps its last value.
					if (FindViewById (Resource.Id.fragContainerMesBalades) != null) {
						FragmentSearchItem searchFragment = new FragmentSearchItem (); 
						searchFragment.SetPOIItems (pois.ToArray ());
						FragmentTransaction transaction = FragmentManager.BeginTransaction ();
						transaction.Replace (Resource.Id.fragContainerMesBalades, searchFragment);
						transaction.AddToBackStack( null );
						transaction.SetTransition(FragmentTransit.FragmentOpen);
						transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
						transaction.CommitAllowingStateLoss();
						_currenMode=MODE.POIS;
					}
				}) );
			} );
		}

		/// <summary>
		/// Like the list of places, this sets its mode, and keeps the list, so that a resume shows
		/// it again.
		/// </summary>
		public void OpenListOfBalades (List<int> balades)
		{
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					if (FindViewById (Resource.Id.fragContainerMesBalades) != null) {
						FragmentSearchItem searchFragment = new FragmentSearchItem (); 
						searchFragment.SetBaladeItems (balades.ToArray ());
						FragmentTransaction transaction = FragmentManager.BeginTransaction ();
						transaction.Replace (Resource.Id.fragContainerMesBalades, searchFragment);
						transaction.AddToBackStack( null );
						transaction.SetTransition(FragmentTransit.FragmentOpen);
						transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
						transaction.CommitAllowingStateLoss();
						_balades = balades;
						_currenMode=MODE.BALADES;
					}
				}) );
			} );
		}

		public void OnBaladeSelected (Balade b)
		{
			if (b == null)
				return;
			// The field is set at once, but the delayed action reads it when it runs, so two
			// selections within 500 ms both open the later walk.
			_selectedBalade = b;
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					AttachFicheBaladeFragment (_selectedBalade);
				}) );
			} );
		}

		public void OnPOISelected (POI p)
		{
			// Stored before the delay because AttachFichePoiFragment labels its event from this
			// field.
			_selectedPoi = p;
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					AttachFichePoiFragment (_selectedPoi);
				}) );
			} );
		}		
	
		public void OnSponsorSelected (Sponsor s)
		{
			// Sponsors and packs are not opened from this activity. The toast is the only effect,
			// and neither the mode nor the page changes.
			Toast.MakeText (this, "Sponsor Selectionne - not available", ToastLength.Short).Show ();
		}
		public void OnPackSelected (Pack p)
		{
			Toast.MakeText (this, "Pack Selectionne - not available", ToastLength.Short).Show ();
		}

		public void OpenListOfSponsors (List<int> sponsors)
		{
		}

		public void OpenListOfPacks (List<int> packs)
		{
		}
		#endregion

		#region FragmentIllustration.OnIllustrationSelectedListener implementation

		public void OpenIllustrationFragment (Illustration ill)
		{
			if (ill == null)
				return;
			// Illustrations open only from a walk or place page. The illustration page does not
			// change the mode, so the next illustration or comment request is still accepted.
			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI) {
				AttachIllustrationFragment (ill);
			}
		}
		void AttachIllustrationFragment (Illustration ill)
		{
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew (() => {
				System.Threading.Thread.Sleep (500);
				RunOnUiThread (new Action (() => {
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentIllustration illustrationFragment = new FragmentIllustration { Arguments = new Bundle () };
					illustrationFragment.SetIllustration (ill);
					transaction.Replace (Resource.Id.fragContainerMesBalades, illustrationFragment);
					transaction.AddToBackStack (null);
					transaction.SetTransition (FragmentTransit.FragmentOpen);
					transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss ();
				}));
			});
		}

		#endregion
		#region OnCommentSelectedListener implementation
		public void OpenCommentFragment (BDDObject obj)
		{
			// Writes the current mode to the console before the null check.
			Console.WriteLine ("OpenCommentFragment Balade !"+_currenMode);
			if (obj == null)
				return;
			// Same gate as illustrations. The comment form leaves the mode at BALADE or POI, so
			// further comment, list or illustration pages can be stacked on top of it.
			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI) {
				AttachCommentFragment (obj);
			}
		}
		#endregion
		#region OnCommentListSelectedListener implementation
		public void OpenCommentListFragment (BDDObject obj)
		{
			if (obj == null)
				return;
			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI) {
				AttachCommentListFragment (obj);
			}
		}
		#endregion
		void AttachCommentFragment (BDDObject obj)
		{
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew (() => {
				System.Threading.Thread.Sleep (500);
				RunOnUiThread (new Action (() => {
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentComment f = new FragmentComment { Arguments = new Bundle () };
					// setObject hands the object to the form before the transaction replaces the
					// container's current page.
					f.setObject (obj);
					transaction.Replace (Resource.Id.fragContainerMesBalades, f);
					transaction.AddToBackStack (null);
					transaction.SetTransition (FragmentTransit.FragmentOpen);
					transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss ();
				}));
			});
		}
		void AttachCommentListFragment (BDDObject obj)
		{
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew (() => {
				System.Threading.Thread.Sleep (500);
				RunOnUiThread (new Action (() => {
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentCommentList f = new FragmentCommentList { Arguments = new Bundle () };
					// Adds the comment list for the object as a new back-stack entry, and the mode
					// is left as it was.
					f.setObject (obj);
					transaction.Replace (Resource.Id.fragContainerMesBalades, f);
					transaction.AddToBackStack (null);
					transaction.SetTransition (FragmentTransit.FragmentOpen);
					transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss ();
				}));
			});
		}


	}
}
