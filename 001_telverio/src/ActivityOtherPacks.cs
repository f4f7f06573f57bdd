/*
 * Lets the user browse the packs of other applications inside one container, fragContainer1: a
 * pack list, a pack's walks and places, then walk, place, sponsor, illustration and comment pages.
 * Fragments call back through the listener interfaces. The selection callbacks store the chosen
 * pack, walk, place or sponsor in fields before attaching its page. Pages that record a mode are
 * rebuilt by OnResume from those fields after the layout is reset. Many attaches wait half a
 * second on a worker task and commit on the UI thread, several of them after showing a spinner.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using System.Collections.Generic;
using Android.Gms.Analytics;

namespace telverio
{
	/// <summary>
	/// Because orientation and screen-size changes are handled by the activity itself, rotation
	/// does not recreate it, and the selection fields and mode are kept.
	/// </summary>
	[Activity (ScreenOrientation = ScreenOrientation.Portrait,ConfigurationChanges =(Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize))]			
	class ActivityOtherPacks : AutoRefreshActivity, OnItemSelectedListener,FragmentIllustration.OnIllustrationSelectedListener,FragmentComment.OnCommentSelectedListener,FragmentCommentList.OnCommentListSelectedListener
	{
		Balade _selectedBalade;
		POI _selectedPOI;
		/// <summary>
		/// Set by OnPackSelected, or by AttachPackListFragment when there is exactly one pack. It
		/// is passed to each walk page and read by OnResume's PACK case.
		/// </summary>
		Pack _selectedPack;
		/// <summary>
		/// Set by OnSponsorSelected and read back by OnResume's SPONSOR case.
		/// </summary>
		Sponsor _selectedSponsor;
		/// <summary>
		/// Walk IDs of the last list opened by OpenListOfBalades.
		/// </summary>
		List<int> _balades;

		Balade SelectedBalade{ get{ return _selectedBalade;} }
		POI SelectedPOI{get{ return _selectedPOI;} }
		Pack selectedPack{ get{ return _selectedPack;} }
		Sponsor selectedSponsor{ get{ return _selectedSponsor;} }

		/// <summary>
		/// Unlike the favourites activity, OnResume here has a case for each of the seven values.
		/// </summary>
		public enum MODE{PACK,BALADE,POI,LIST,SPONSOR,POIS,BALADES};

		/// <summary>
		/// Starts at PACK, the zero value. If OnCreate's list attach returns early, because there
		/// are no packs or a saved bundle was given, the mode stays PACK. OnResume's PACK case then
		/// passes a null pack, which returns at once.
		/// </summary>
		MODE _currenMode;

		public MODE currenMode { get {return _currenMode;}}

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (this);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			// One screen view named OtherPack is sent per creation.
			tracker.SetScreenName( "OtherPack" );
			tracker.Send (new HitBuilders.ScreenViewBuilder ().Build());
			SetContentView (Resource.Layout.activity_other_pack);
			RequestedOrientation = ScreenOrientation.Portrait;
			UIManager.Instance.SetCurrentUIEnvironnement (this);
			// A non-null saved bundle makes the list attach return early, leaving whatever the
			// fragment manager restored.
			AttachPackListFragment (savedInstanceState);
			UITools.ChangeFont (this,FindViewById (Android.Resource.Id.Content),MainActivity.HelveticaFont);
		}

		public override void OnBackPressed ()
		{
			// At two entries or fewer, Back replaces the container with the pack list instead of
			// popping. That list is neither added to the back stack nor clears it, so this branch
			// leaves the entry count unchanged. With exactly one pack, the pack's contents are
			// attached instead, adding one entry.
			if (FragmentManager.BackStackEntryCount <= 2) {
				AttachPackListFragment (null);
			} else {
				base.OnBackPressed();
			}
		}
		protected override void OnStart() {
			base.OnStart();
			GoogleAnalytics analytics = GoogleAnalytics.GetInstance (this);
			Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
			// Paired with ReportActivityStop in OnStop for the analytics library.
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
			SetContentView (Resource.Layout.activity_other_pack);
			UIManager.Instance.SetCurrentUIEnvironnement (this);
			MainActivity.mainActivity.infoListener = null;
			// The page shown before the pause is attached again below: its entry is taken off
			// first, so a resume does not add a second copy of it. While a timer runs, a walk page
			// is not taken off, as destroying it would stop the timer.
			if (!FragmentFicheBalade.isBaladeStarted || _currenMode != MODE.BALADE)
				FragmentManager.PopBackStackImmediate ();
			// Trace: in PACK mode the pack contents' entry is popped and the Pack overload adds it
			// again for _selectedPack. In LIST mode the list is rebuilt without a back-stack entry
			// of its own. POIS uses the selected walk's pois and needs a selected walk. SPONSOR
			// and BALADES read the stored sponsor and walk list.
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
				OpenListOfPOIs(_selectedBalade.pois);
				break;
			case MODE.LIST:
				AttachPackListFragment (null);
				break;
			case MODE.SPONSOR:
				AttachFicheSponsorFragment (_selectedSponsor);
				break;
			case MODE.BALADES:
				OpenListOfBalades (_balades);
				break;
			}
			// Forces a blocking collection of all generations on each resume.
			GC.Collect (GC.MaxGeneration);
		}
		/// <summary>
		/// Not called: every caller passes a Pack, which picks the Pack overload. A non-null bundle
		/// returns before the mode is set; with no fragContainer1 the mode becomes PACK with nothing
		/// attached. The fragment it adds is given no items.
		/// </summary>
		void AttachSearchListItemFragment (Bundle savedInstanceState){
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					SetContentView (Resource.Layout.activity_other_pack);
					if (FindViewById (Resource.Id.fragContainer1) != null) {
						if (savedInstanceState != null) {
							return;
						}
						FragmentSearchItem searchFragment = new FragmentSearchItem ();
						FragmentTransaction transaction = FragmentManager.BeginTransaction ();
						transaction.Replace (Resource.Id.fragContainer1, searchFragment);
						transaction.AddToBackStack( null );
						transaction.SetTransition(FragmentTransit.FragmentOpen);
						transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
						transaction.CommitAllowingStateLoss();
					}
					_currenMode = MODE.PACK;
				}) );
			} );
		}

		/// <summary>
		/// This starts from the other applications' packs. With none, it returns before setting the
		/// mode, and the container stays empty. With exactly one pack, that pack's contents are
		/// shown instead of the list.
		/// </summary>
		void AttachPackListFragment (Bundle savedInstanceState){
			SetContentView (Resource.Layout.activity_other_pack);
			if (FindViewById (Resource.Id.fragContainer1) != null) {
				if (savedInstanceState != null) {
					return;
				}
				FragmentListPack packListFragment = new FragmentListPack (); 
				// Copies the other applications' packs into an array, so the count checks below
				// look at one snapshot.
				Pack[] packs = Main.OtherApplicationsPacks.ToArray ();
				if( packs.Length == 0) return;
				if (packs.Length <= 1) {
					// With exactly one pack, it is stored so that walk pages get it and a resume
					// in PACK mode reopens it. The early return leaves the mode at PACK, set by
					// the overload, not LIST.
					_selectedPack = packs [0];
					AttachSearchListItemFragment (packs [0]);
					return;
				} else {
					packListFragment.SetPacks(packs);
				}
				FragmentTransaction transaction = FragmentManager.BeginTransaction ();
				transaction.Replace (Resource.Id.fragContainer1, packListFragment);
				transaction.SetTransition(FragmentTransit.FragmentOpen);
				transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
				// Commit without AddToBackStack: the list is not a back-stack entry, so it does
				// not count in OnBackPressed. Plain Commit also throws if the state has already
				// been saved.
				transaction.Commit ();
			}
			// LIST is set even when the layout has no fragContainer1 and nothing was attached.
			_currenMode = MODE.LIST;
		}
 
		void AttachSearchListItemFragment (Pack p){
			// A null pack returns without touching the mode or the layout.
			if (p == null)
				return;
			SetContentView (Resource.Layout.activity_other_pack);

			if (FindViewById (Resource.Id.fragContainer1) != null) {				
				FragmentSearchItem searchFragment = new FragmentSearchItem ();
				// Rebuilds the pack's place IDs from its place objects when the objects outnumber
				// the IDs, skipping nulls. Example: three objects, one null, and one ID gives an
				// ID list of two. The change is made on the Pack object itself and stays.
				if( p.poisObj.Count > p.poi.Count)
				{
					p.poi.Clear();
					foreach(POI itPoi in p.poisObj)
					{
						if(itPoi != null)
							p.poi.Add(itPoi.id);
					}				
				}
				// The walk IDs are used as they are; only the place IDs may have been rebuilt
				// above.
				searchFragment.SetItems (p.baladeID.ToArray (), p.poi.ToArray());
				FragmentTransaction transaction = FragmentManager.BeginTransaction ();
				transaction.Replace (Resource.Id.fragContainer1, searchFragment);
				transaction.AddToBackStack( null );
				transaction.SetTransition(FragmentTransit.FragmentOpen);
				transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
				transaction.CommitAllowingStateLoss();
			}
			// PACK is set even when fragContainer1 is missing and nothing was attached.
			_currenMode=MODE.PACK;
		}
		void AttachFicheBaladeFragment (Balade b)
		{
			// The mode becomes BALADE only when the delayed action runs. During the 500 ms the
			// previous mode still gates illustration and comment requests.
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					GoogleAnalytics analytics = GoogleAnalytics.GetInstance (MainActivity.mainActivity);
					Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
					tracker.Send (new HitBuilders.EventBuilder ()
						.SetCategory ("UI")
						.SetAction ("Show Balade")
						.SetLabel (_selectedBalade.shortTitle+" "+_selectedBalade.secondTitle)
						.Build ());
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentFicheBalade fichBaladeFragment = new FragmentFicheBalade { Arguments = new Bundle () };
					// Passes the current pack, which is null if no pack has been selected or
					// picked as the only pack.
					fichBaladeFragment.SetBalade (b,_selectedPack);
					transaction.Replace (Resource.Id.fragContainer1, fichBaladeFragment);
					transaction.AddToBackStack (null);
					transaction.SetTransition (FragmentTransit.FragmentOpen);
					transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss ();
					_currenMode=MODE.BALADE;
				}) );
			} );
		}


		void AttachFicheSponsorFragment (Sponsor s){
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentFicheSponsor sponsorFragment = new FragmentFicheSponsor { Arguments = new Bundle () };
					sponsorFragment.SetSponsor (s);
					transaction.Replace (Resource.Id.fragContainer1, sponsorFragment);
					transaction.AddToBackStack( null );
					transaction.SetTransition(FragmentTransit.FragmentOpen);
					transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss();
					// SPONSOR is recorded so that OnResume can reopen this sponsor from
					// _selectedSponsor.
					_currenMode=MODE.SPONSOR;
				}) );
			} );
		}
		void AttachFichePoiFragment (POI p){
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					GoogleAnalytics analytics = GoogleAnalytics.GetInstance (MainActivity.mainActivity);
					Tracker tracker = analytics.NewTracker( Customisation.Config("GA_KEY") ) ;
					tracker.Send (new HitBuilders.EventBuilder ()
						.SetCategory ("UI")
						.SetAction ("Show POI")
						.SetLabel (_selectedPOI.title)
						.Build ());
					// From Balade is sent whenever any walk was selected earlier, even if this
					// place was opened from a pack list, and it is labelled with that walk's
					// titles.
					if (_selectedBalade != null) {
						tracker.Send (new HitBuilders.EventBuilder ()
							.SetCategory ("UI")
							.SetAction ("From Balade")
							.SetLabel (_selectedBalade.shortTitle+" "+_selectedBalade.secondTitle)
							.Build ());
					}
					FragmentTransaction transaction = FragmentManager.BeginTransaction ();
					FragmentFichePOI poiFragment = new FragmentFichePOI { Arguments = new Bundle () };
					poiFragment.SetPOI (p);
					transaction.Replace (Resource.Id.fragContainer1, poiFragment);
					transaction.AddToBackStack (null);
					transaction.SetTransition (FragmentTransit.FragmentOpen);
					transaction.SetTransition (FragmentTransit.FragmentTransitionMask);
					transaction.CommitAllowingStateLoss ();
					_currenMode = MODE.POI;
				}) );
			} );
		}

		public void OpenListOfPOIs (List<int> pois)
		{
			// No spinner here, unlike the other delayed attaches. The mode becomes POIS after the
			// delay even when the container is missing.
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					if (FindViewById (Resource.Id.fragContainer1) != null) {
						FragmentSearchItem searchFragment = new FragmentSearchItem (); 
						searchFragment.SetPOIItems (pois.ToArray ());
						FragmentTransaction transaction = FragmentManager.BeginTransaction ();
						transaction.Replace (Resource.Id.fragContainer1, searchFragment);
						transaction.AddToBackStack( null );
						transaction.SetTransition(FragmentTransit.FragmentOpen);
						transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
						transaction.CommitAllowingStateLoss();
					}
					_currenMode = MODE.POIS;
				}) );
			} );
		}

		public void OpenListOfBalades (List<int> balades)
		{
			// Also without a spinner. After the delay the mode and the stored list are set whether
			// or not the container was found.
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					if (FindViewById (Resource.Id.fragContainer1) != null) {
						FragmentSearchItem searchFragment = new FragmentSearchItem (); 
						searchFragment.SetBaladeItems (balades.ToArray ());
						FragmentTransaction transaction = FragmentManager.BeginTransaction ();
						transaction.Replace (Resource.Id.fragContainer1, searchFragment);
						transaction.AddToBackStack( null );
						transaction.SetTransition(FragmentTransit.FragmentOpen);
						transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
						transaction.CommitAllowingStateLoss();
					}
					// The list is kept so that a resume shows it again.
					_balades = balades;
					_currenMode = MODE.BALADES;
				}) );
			} );
		}

		public void OnBaladeSelected (Balade b)
		{
			if (b == null)
				return;
			// The walk attach does its own delay and spinner, so this callback only stores and
			// forwards the walk.
			_selectedBalade = b;
			AttachFicheBaladeFragment (b);
		}

		public void OnPOISelected (POI p)
		{
			if (p == null)
				return;
			// Stored first because AttachFichePoiFragment labels its event from the field.
			_selectedPOI = p;
			AttachFichePoiFragment (p);
		}


		public void OnPackSelected (Pack p)
		{
			if (p == null)
				return;
			_selectedPack = p;
			// Waits here, then calls the Pack overload, which commits at once on the UI thread.
			ShowSpinner ("Chargement");
			System.Threading.Tasks.Task.Factory.StartNew( () => {
				System.Threading.Thread.Sleep(500);
				RunOnUiThread( new Action( () => {
					AttachSearchListItemFragment (_selectedPack);
				}) );
			} );
		}

		public void OnSponsorSelected (Sponsor s)
		{
			if (s == null)
				return;
			// Stored so that OnResume can rebuild the sponsor page in SPONSOR mode.
			_selectedSponsor = s;
			AttachFicheSponsorFragment (s);
		}

		public void OpenListOfSponsors (List<int> sponsors)
		{
		}

		public void OpenListOfPacks (List<int> packs)
		{
		}
		public void OpenIllustrationFragment (Illustration ill)
		{
			if (ill == null)
				return;
			// Accepted only while a walk or place page is the current mode. The illustration page
			// leaves the mode unchanged, so a resume rebuilds the walk or place page.
			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI) {
				AttachIllustrationFragment (ill);
			}
		}
		void AttachIllustrationFragment (Illustration ill)
		{
			// Commits at once, with no delay or spinner. Plain Commit throws if the activity's
			// state has been saved.
			FragmentTransaction transaction = FragmentManager.BeginTransaction();
			FragmentIllustration illustrationFragment = new FragmentIllustration { Arguments = new Bundle() };
			illustrationFragment.SetIllustration(ill);
			transaction.Replace(Resource.Id.fragContainer1, illustrationFragment);
			transaction.AddToBackStack( null );
			transaction.SetTransition(FragmentTransit.FragmentOpen);
			transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
			transaction.Commit();
		} 


		#region OnCommentSelectedListener implementation

		public void OpenCommentFragment (BDDObject obj)
		{
			// Writes the current mode to the console before the null check.
			Console.WriteLine ("OpenCommentFragment A Other !"+_currenMode);
			if (obj == null)
				return;
			// Same gate as illustrations. The comment form leaves the mode at BALADE or POI, so
			// more comment or illustration pages can be opened over it.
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
			// Immediate, like the illustration attach. The form is added as a new back-stack entry
			// for the given object.
			FragmentTransaction transaction = FragmentManager.BeginTransaction();
			FragmentComment f = new FragmentComment { Arguments = new Bundle() };
			f.setObject(obj);
			transaction.Replace(Resource.Id.fragContainer1, f);
			transaction.AddToBackStack( null );
			transaction.SetTransition(FragmentTransit.FragmentOpen);
			transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
			transaction.Commit();
		} 

		void AttachCommentListFragment (BDDObject obj)
		{
			// Immediate; the comment list is added for the object as a new back-stack entry, and
			// the mode stays as it was.
			FragmentTransaction transaction = FragmentManager.BeginTransaction();
			FragmentCommentList f = new FragmentCommentList { Arguments = new Bundle() };
			f.setObject(obj);
			transaction.Replace(Resource.Id.fragContainer1, f);
			transaction.AddToBackStack( null );
			transaction.SetTransition(FragmentTransit.FragmentOpen);
			transaction.SetTransition(FragmentTransit.FragmentTransitionMask);
			transaction.Commit();
		} 

	}
}
