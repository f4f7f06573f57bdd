/*
 * Drives the search screen. A single activity swaps fragments in the contentDetail container to
 * move from the list of packs to one pack's walks and points, and from there to a walk, point,
 * sponsor, illustration or comment page. Each selection callback stores the chosen item in a field
 * and attaches its page. Most attach methods record a MODE for the page they show. OnResume pops
 * the top back-stack entry and uses that MODE and the stored selections to attach the same page
 * again, while screen and page views go to Google Analytics.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;

using Android.Content;
using Android.Util;


using System.Collections.Generic;
using Android.Gms.Maps;
using Android.Locations;
using Android.Runtime;
using Android.Widget;
using Android.Views;

using Android.Gms.Analytics;

namespace telverio
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class ActivitySearchItems : AutoRefreshActivity,
		OnItemSelectedListener,
		FragmentIllustration.OnIllustrationSelectedListener,
		FragmentComment.OnCommentSelectedListener,
	FragmentCommentList.OnCommentListSelectedListener
	{

		/// <summary>
		/// These selections outlive the page that set them: OnResume passes them back to the attach
		/// methods, and the walk and pack also feed the analytics labels and the walk page.
		/// </summary>
		private Balade _selectedBalade;
		private POI _selectedPOI;
		private Pack _selectedPack;
		private Sponsor _selectedSponsor;
		private List<int> _balades;

		private Balade SelectedBalade{
			get{ 
				return _selectedBalade; 
			} 
		}

		private POI SelectedPOI{
			get{ 
				return _selectedPOI; 
			} 
		}

		private Pack selectedPack{
			get{ 
				return _selectedPack; 
			} 
		}

		private Sponsor selectedSponsor{
			get{ 
				return _selectedSponsor; 
			} 
		}

		/// <summary>
		/// Starts as PACK, the enum default. OnCreate sets LIST, or PACK with its pack, before the
		/// first resume; only when there is no pack does that resume find PACK with a null pack and
		/// attach nothing.
		/// </summary>
		private MODE _currenMode;
		public MODE currenMode{
			get{ 
				return _currenMode;
			}
		}

		/// <summary>
		/// Names the page currently in the container: LIST is the pack list, PACK is one pack's
		/// contents, and BALADES and POIS are lists of ids. Sponsor, illustration and comment pages
		/// set no mode of their own.
		/// </summary>
		public enum MODE{
			PACK,
			BALADE,
			POI,
			LIST,
			POIS,
			BALADES
		}

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			GoogleAnalytics googleAnalytics = GoogleAnalytics.GetInstance(this);
			Tracker tracker = googleAnalytics.NewTracker (Customisation.Config ("GA_KEY"));
			tracker.SetScreenName ("Recherche");
			tracker.Send (new HitBuilders.ScreenViewBuilder ().Build ());

			SetContentView (Resource.Layout.Search);
			RequestedOrientation = ScreenOrientation.Portrait;

			// When a saved state is passed, AttachPackListFragment only sets the layout and
			// attaches no page.
			AttachPackListFragment (savedInstanceState);

			UITools.ChangeFont (this, FindViewById (Android.Resource.Id.Content), MainActivity.HelveticaFont);

		}

		public override void OnBackPressed()
		{
			// The pack list is committed without a back-stack entry. At two entries or fewer, Back
			// shows that list again instead of popping. Example: pack list, then a pack (one
			// entry), then a walk (two entries); Back from the walk returns to the pack list, and
			// deeper pages pop normally.
			if (FragmentManager.BackStackEntryCount <= 2)
			{
				AttachPackListFragment(null);
			}
			else
			{
				base.OnBackPressed();
			}
		}

		protected override void OnStart()
		{

			base.OnStart();


			GoogleAnalytics googleAnalytics = GoogleAnalytics.GetInstance(this);
			Tracker tracker = googleAnalytics.NewTracker (Customisation.Config ("GA_KEY"));
			// Start and stop are reported to Google Analytics as a pair, from OnStart and OnStop.
			GoogleAnalytics.GetInstance(this).ReportActivityStart(this);
		}

		protected override void OnStop()
		{
			base.OnStop();

			GoogleAnalytics googleAnalytics = GoogleAnalytics.GetInstance(this);
			Tracker tracker = googleAnalytics.NewTracker (Customisation.Config ("GA_KEY"));
			GoogleAnalytics.GetInstance(this).ReportActivityStop(this);
		}

		protected override void OnResume()
		{
			base.OnResume();

			SetContentView (Resource.Layout.Search);

			// When the activity resume, we reattach the Pack 
			MainActivity.mainActivity.infoListener=null;

			// IMPORTANT : MET LE CONTEXT 
			UIManager.Instance.SetCurrentUIEnvironnement (this);

			// The page shown before the pause is attached again below: its entry is taken off
			// first, so a resume does not add a second copy of it. While a timer runs, a walk page
			// is not taken off, as destroying it would stop the timer.
			if (!FragmentFicheBalade.isBaladeStarted || _currenMode != MODE.BALADE)
				FragmentManager.PopBackStackImmediate ();

			// Example: if a walk page was on screen, the pop removes it and
			// AttachFicheBaladeFragment adds it back, so the back-stack depth stays the same. POIS
			// rebuilds its list from the selected walk's pois, not from the list last passed to
			// OpenListOfPOIs.
			switch (currenMode) {
			case MODE.PACK:
				AttachSearchListItemFragment (_selectedPack);
				break;

			case MODE.BALADE:
				AttachFicheBaladeFragment (_selectedBalade);
				break;

			case MODE.POI:
				AttachFichePoiFragment (_selectedPOI);
				break;

			case MODE.POIS:
				OpenListOfPOIs (_selectedBalade.pois);
				break;

			case MODE.LIST:
				AttachPackListFragment (null);
				break;

			case MODE.BALADES:
				OpenListOfBalades (_balades);
				break;
			}

			GC.Collect (GC.MaxGeneration);
		}

		#region OnItemSelectedListener implementation

		/// <summary>
		/// A null selection is ignored and leaves both the stored walk and the mode unchanged. The
		/// walk is stored before attaching because AttachFicheBaladeFragment builds its analytics
		/// label from _selectedBalade, not from its argument.
		/// </summary>
		public void OnBaladeSelected(Balade b){

			if (b == null) {
				return;
			}

			// 0 - Enregistrement
			_selectedBalade = b;

			AttachFicheBaladeFragment (b);
		}

		/// <summary>
		/// The point is stored first for the same reason: its analytics label reads _selectedPOI.
		/// </summary>
		public void OnPOISelected(POI p){

			if (p == null) {
				return;
			}

			// 0 - Enregistrement
			_selectedPOI = p;

			AttachFichePoiFragment (p);
		}

		/// <summary>
		/// The pack is kept so that OnResume in PACK mode can reattach it and the walk page can
		/// receive it through SetBalade.
		/// </summary>
		public void OnPackSelected(Pack p){

			if (p == null) {
				return;
			}

			// 0 - Enregistrement
			_selectedPack = p;

			AttachSearchListItemFragment (p);
		}

		/// <summary>
		/// The sponsor page leaves the mode unchanged, so a resume rebuilds the page that was shown
		/// before it.
		/// </summary>
		public void OnSponsorSelected(Sponsor s){
			if (s == null) {
				return;
			}

			// 0 - Enregistrement
			_selectedSponsor = s;

			AttachFicheSponsorFragment (s);
		}

		public void OpenListOfSponsors(List<int> sponsors)
		{
		}	

		public void OpenListOfPacks(List<int> packs)
		{
		}	
		#endregion



		/// <summary>
		/// Chosen only for a Bundle argument; a Pack goes to the overload further down. With a
		/// non-null bundle nothing is attached. Otherwise it shows a FragmentSearchItem given no
		/// items, clears the selected pack and records LIST.
		/// </summary>
		private void AttachSearchListItemFragment(Bundle savedInstanceState){

			SetContentView (Resource.Layout.Search);

				if (FindViewById (Resource.Id.contentDetail) != null) {

				if (savedInstanceState != null) {
					return;
				}

				FragmentSearchItem fragment = new FragmentSearchItem ();

				var ft = FragmentManager.BeginTransaction ();
				ft.Replace (Resource.Id.contentDetail, fragment);
				ft.AddToBackStack (null);
				ft.SetTransition (FragmentTransit.FragmentOpen);
				ft.SetTransition (FragmentTransit.FragmentFade);
				ft.Commit ();

				_selectedPack = null;
				_currenMode = MODE.LIST;
			}
		}

		/// <summary>
		/// The ids are copied into an array for the fragment, and the list itself is not kept. A
		/// null list throws at ToArray.
		/// </summary>
		public void OpenListOfPOIs(List<int> pois)
		{
			SetContentView (Resource.Layout.Search);

			// Without a contentDetail view nothing is attached and the mode stays as it was.
			if (FindViewById (Resource.Id.contentDetail) != null) {

				FragmentSearchItem fragment = new FragmentSearchItem ();
				fragment.SetPOIItems (pois.ToArray());

				var ft = FragmentManager.BeginTransaction ();
				ft.Replace (Resource.Id.contentDetail, fragment);
				ft.AddToBackStack (null);
				ft.SetTransition (FragmentTransit.FragmentOpen);
				ft.SetTransition (FragmentTransit.FragmentFade);
				ft.Commit ();

				_currenMode = MODE.POIS;
			}
		}

		public void OpenListOfBalades(List<int> balades)
		{
			SetContentView (Resource.Layout.Search);

				if (FindViewById (Resource.Id.contentDetail) != null) {

				FragmentSearchItem fragment = new FragmentSearchItem ();
				fragment.SetBaladeItems (balades.ToArray());

				var ft = FragmentManager.BeginTransaction ();
				ft.Replace (Resource.Id.contentDetail, fragment);
				ft.AddToBackStack (null);
				ft.SetTransition (FragmentTransit.FragmentOpen);
				ft.SetTransition (FragmentTransit.FragmentFade);
				ft.Commit ();

				// The list is kept so that a resume shows it again.
				_balades = balades;
				_currenMode = MODE.BALADES;
			}
		}

		/// <summary>
		/// With no packs an alert is shown and nothing is attached; with exactly one pack that
		/// pack's list is attached directly and selected, instead of the pack list.
		/// </summary>
		private void AttachPackListFragment(Bundle savedInstanceState){
			SetContentView (Resource.Layout.Search);

				if (FindViewById (Resource.Id.contentDetail) != null) {

				if (savedInstanceState != null) {
					return;
				}

				FragmentListPack fragment = new FragmentListPack ();

				Pack[] items = Main.MainApplicationPacks.ToArray();

				if (items.Length == 0) {
					UIManager.Instance.CreateAlert ("Aucun pack de balades trouvé !", new UIButton ("OK", OnValidateNoPackFound));
					return;
				}else if (items.Length > 1){
					fragment.SetPacks (items);
				} else {
					_selectedPack = items [0];
					AttachSearchListItemFragment (items [0]);
					return;
				}


				// This commit adds no back-stack entry, which makes the pack list the base page
				// that OnBackPressed returns to.
				var ft = FragmentManager.BeginTransaction ();
				ft.Replace (Resource.Id.contentDetail, fragment);
				ft.SetTransition (FragmentTransit.FragmentOpen);
				ft.SetTransition (FragmentTransit.FragmentFade);
				ft.Commit ();

				_currenMode = MODE.LIST;
			}
		}

		void OnValidateNoPackFound(){
		}

		private void AttachSearchListItemFragment(Pack p)
		{
			if (p == null) {
				return;
			}
			SetContentView (Resource.Layout.Search);

				if (FindViewById (Resource.Id.contentDetail) != null) {

				FragmentSearchItem fragment = new FragmentSearchItem ();
				// Walk ids come straight from baladeID, while point ids are read from each object
				// in poisObj. Example: points with ids 4 and 9 give {4, 9}.
				fragment.SetItems (p.baladeID.ToArray (), p.poisObj.ConvertAll (poi => poi.id).ToArray ());

				var ft = FragmentManager.BeginTransaction ();
				ft.Replace (Resource.Id.contentDetail, fragment);
				ft.AddToBackStack (null);
				ft.SetTransition (FragmentTransit.FragmentOpen);
				ft.SetTransition (FragmentTransit.FragmentFade);
				ft.Commit ();

				// The pack itself is not stored here; callers set _selectedPack, and OnResume
				// reads it back.
				_currenMode = MODE.PACK;
			}
		}

		private void AttachFicheSponsorFragment (Sponsor s)
		{
			if (s == null) {
				return;
			}

			var ft = FragmentManager.BeginTransaction ();
			FragmentFicheSponsor fragment = new FragmentFicheSponsor ();

			Bundle b = new Bundle ();
			fragment.Arguments = b;
			fragment.SetSponsor (s);

			ft.Replace (Resource.Id.contentDetail, fragment);
			ft.AddToBackStack (null);
			ft.SetTransition (FragmentTransit.FragmentOpen);
			ft.SetTransition (FragmentTransit.FragmentFade);
			ft.Commit ();
		}

		private void AttachFicheBaladeFragment (Balade b)
		{
			if (b == null) {
				return;
			}

			GoogleAnalytics googleAnalytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = googleAnalytics.NewTracker (Customisation.Config ("GA_KEY"));
			tracker.Send (new HitBuilders.EventBuilder ().SetCategory ("UI").SetAction ("Show Balade").SetLabel (_selectedBalade.shortTitle + " " + _selectedBalade.secondTitle).Build());

			var ft = FragmentManager.BeginTransaction ();
			FragmentFicheBalade fragment = new FragmentFicheBalade ();

			Bundle bundle = new Bundle ();
			fragment.Arguments = bundle;
			// The walk page also gets the selected pack, which is null if none has been stored or
			// the Bundle overload cleared it.
			fragment.SetBalade (b, _selectedPack);

			ft.Replace (Resource.Id.contentDetail, fragment);
			ft.AddToBackStack (null);
			ft.SetTransition (FragmentTransit.FragmentOpen);
			ft.SetTransition (FragmentTransit.FragmentFade);
			ft.Commit ();

			_currenMode = MODE.BALADE;
		}

		private void AttachFichePoiFragment (POI p)
		{
			if (p == null) {
				return;
			}

			GoogleAnalytics googleAnalytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker tracker = googleAnalytics.NewTracker (Customisation.Config ("GA_KEY"));
			tracker.Send (new HitBuilders.EventBuilder ().SetCategory ("UI").SetAction ("Show POI").SetLabel (_selectedPOI.title).Build());

			// _selectedBalade is never cleared, so a point opened after any earlier walk also
			// reports that walk.
			if (_selectedBalade != null) {
				tracker.Send (new HitBuilders.EventBuilder ().SetCategory ("UI").SetAction ("From Balade").SetLabel (_selectedBalade.shortTitle + " " + _selectedBalade.secondTitle).Build());
			}

			var ft = FragmentManager.BeginTransaction ();
			FragmentFichePOI fragment = new FragmentFichePOI ();

			Bundle b = new Bundle ();
			fragment.Arguments = b;
			fragment.SetPOI (p);

			ft.Replace (Resource.Id.contentDetail, fragment);
			ft.AddToBackStack (null);
			ft.SetTransition (FragmentTransit.FragmentOpen);
			ft.SetTransition (FragmentTransit.FragmentFade);
			ft.Commit ();

			_currenMode = MODE.POI;
		}


		public void OpenIllustrationFragment(Illustration ill){

			if (ill == null) {
				return;
			}

			// Illustrations open only from a walk or point page. This page sets no mode, so a
			// further illustration or comment can still open from it, and a resume rebuilds the
			// walk or point page.
			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI)
				AttachIllustrationFragment (ill);
		}

		private void AttachIllustrationFragment (Illustration ill)
		{
			var ft = FragmentManager.BeginTransaction ();

			FragmentIllustration fragment = new FragmentIllustration ();

			Bundle b = new Bundle ();
			fragment.Arguments = b;
			fragment.SetIllustration (ill);

			ft.Replace (Resource.Id.contentDetail, fragment);
			ft.AddToBackStack (null);
			ft.SetTransition (FragmentTransit.FragmentOpen);
			ft.SetTransition (FragmentTransit.FragmentFade);
			ft.Commit ();
		}


		public void OpenCommentFragment(BDDObject obj){

			System.Console.WriteLine("OpenCommentFragmentSearch !"+_currenMode);

			if (obj == null) {
				return;
			}

			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI)
				AttachCommentFragment (obj);
		}

		public void OpenCommentListFragment(BDDObject obj){
			if (obj == null) {
				return;
			}

			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI)
				AttachCommentListFragment (obj);
		}

		private void AttachCommentFragment (BDDObject obj)
		{
			var ft = FragmentManager.BeginTransaction ();

			FragmentComment fragment = new FragmentComment ();

			Bundle b = new Bundle ();
			fragment.Arguments = b;
			fragment.setObject(obj);

			ft.Replace (Resource.Id.contentDetail, fragment);
			ft.AddToBackStack (null);
			ft.SetTransition (FragmentTransit.FragmentOpen);
			ft.SetTransition (FragmentTransit.FragmentFade);
			ft.Commit ();
		}

		private void AttachCommentListFragment (BDDObject obj)
		{
			var ft = FragmentManager.BeginTransaction ();

			FragmentCommentList fragment = new FragmentCommentList ();

			Bundle b = new Bundle ();
			fragment.Arguments = b;
			fragment.setObject(obj);

			ft.Replace (Resource.Id.contentDetail, fragment);
			ft.AddToBackStack (null);
			ft.SetTransition (FragmentTransit.FragmentOpen);
			ft.SetTransition (FragmentTransit.FragmentFade);
			ft.Commit ();
		}
	}
}
