/*
 * Runs a screen that shows a carousel and detail pages (walk, POI, sponsor, lists, illustration,
 * comments, info web view) by swapping fragments in content_frame, each one pushed onto the
 * fragment back stack. _currenMode records which page was last attached, and OnResume inflates the
 * layout again and switches on it to rebuild that page. Selection callbacks store the chosen
 * object in a field, show a spinner, wait 500 ms on a worker task and then attach the page on the
 * UI thread. Ads are requested once, when MainActivity.showAd is set, and the banner view is moved
 * into each newly inflated layout. Google Analytics screen and event hits are sent along the way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.Gms.Analytics;
using static Android.Gms.Analytics.HitBuilders;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Java.Lang;

namespace telverio
{
	/// <summary>
	/// Portrait only; keyboard and keyboard-hidden changes are handled without recreating the
	/// activity, while other configuration changes still recreate it.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	class ActivityALaUne : AutoRefreshActivity, OnItemSelectedListener,
	IInfosListener, FragmentIllustration.OnIllustrationSelectedListener, FragmentComment.OnCommentSelectedListener, FragmentCommentList.OnCommentListSelectedListener,
	Com.Galrelio.Android.Library.UI.SASAdView.IAdResponseHandler
	{
		/// <summary>
		/// Starts a new instance of the ActivityALaUne class.
		/// </summary>
		public ActivityALaUne()
		{
		}

		/// <summary>
		/// OnResume switches on this value to rebuild the visible page; CHRONO is assigned only in
		/// OnResume.
		/// </summary>
		public enum MODE { SPONSOR, BALADE, POI, PACK, POIS, CHRONO};

		/// <summary>
		/// Starts at PACK so the first resume shows the carousel. The illustration, info, comment
		/// and walk-list pages do not change it, so a resume from one of them rebuilds the page
		/// that was below it.
		/// </summary>
		MODE _currenMode = MODE.PACK;
		/// <summary>
		/// Assigned only in OnCreate from Main.MainApplication.Default_Pack, and stays null when
		/// that is null.
		/// </summary>
		Pack _selectedPack;
		private Pack SelectedPack
		{
			get
			{
				return _selectedPack;
			}
		}

		FragmentFicheBalade _fragmentFicheBalade;
		/// <summary>
		/// These selections are set by the selection callbacks and are not reset in this class.
		/// AttachCarrouselFragment reads them in order walk, POI, sponsor to pick where the
		/// carousel scrolls.
		/// </summary>
		Balade _selectedBalade;
        POI _selectedPoi;
		Sponsor _selectedSponsor;
		bool _started;

		/// <summary>
		/// Sends the screen hit and inflates the layout first. When Default_Pack is null it returns
		/// before the ads, the carousel and the font change.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var googleAnalytics = GoogleAnalytics.GetInstance(this);
			Tracker t = googleAnalytics.NewTracker(Customisation.Config("GA_KEY"));
			t.SetScreenName("ALaUne");
			t.Send(new HitBuilders.ScreenViewBuilder().Build());

			SetContentView(Resource.Layout.ALaUne);

			Pack pack = Main.MainApplication.Default_Pack;
			if (pack == null)
				return;
			
			_selectedPack = pack;

			// The static flag is cleared right after loading, so later OnCreate calls load no ads
			// until it is set again.
			if(MainActivity.showAd && Customisation.UsingSmartAdServer())
			{
				LoadInterstitialAd();
				LoadVideoAd();
				LoadBannerAd();

				MainActivity.showAd = false;
			}

			// Null means no saved state, so the carousel is built here; that call also inflates
			// the layout again.
			AttachCarrouselFragment(null);

			// Applies the font to the views under the content root as they exist at this point.
			UITools.ChangeFont(this, FindViewById(Android.Resource.Id.Content), MainActivity.HelveticaFont);
		}

		/// <summary>
		/// Back from one of the first two stack entries does not pop. It rebuilds the carousel as
		/// the only entry instead of leaving the activity.
		/// </summary>
		public override void OnBackPressed()
		{
			// With the carousel plus one page the count is 2, so back rebuilds the carousel, which
			// also sets _currenMode to PACK. With 3 entries the top page is popped and _currenMode
			// keeps its value.
			if(FragmentManager.BackStackEntryCount <= 2)
			{
				AttachCarrouselFragment(null);
			}
			else
			{
				base.OnBackPressed();
			}
		}

		protected override void OnStart()
		{
			base.OnStart();

			var googleAnalytics = GoogleAnalytics.GetInstance(this);
			Tracker t = googleAnalytics.NewTracker(Customisation.Config("GA_KEY"));

			// Paired with ReportActivityStop in OnStop.
			GoogleAnalytics.GetInstance(this).ReportActivityStart(this);

			if (!_started)
			{
				_started = true;
			}
		}

		protected override void OnStop()
		{
			base.OnStop();

			_started = false;

			var googleAnalytics = GoogleAnalytics.GetInstance(this);
			Tracker t = googleAnalytics.NewTracker(Customisation.Config("GA_KEY"));
			GoogleAnalytics.GetInstance(this).ReportActivityStop(this);
		}

		protected override void OnResume()
		{
			base.OnResume();			

			// Inflating the layout again on each resume gives a new content_frame and
			// linearbanner, so the existing banner is moved into the new one.
			SetContentView(Resource.Layout.ALaUne);
			AttachBannerAd();

			// Registers this activity with UIManager and as MainActivity's infoListener, and sets
			// the bar to NORMAL mode.
			UIManager.Instance.SetCurrentUIEnvironnement(this);
			MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.NORMAL);
			MainActivity.mainActivity.infoListener = this;

			// Uses DatabaseManager.Instance.MainPack, not Default_Pack. When it is null, the back
			// stack is left as is and no page is attached again.
			Pack pack = DatabaseManager.Instance.MainPack;
			if (pack == null)
				return;

            // A walk started from this screen forces CHRONO mode. CHRONO reopens the walk page just
            // like BALADE.
            if (FragmentFicheBalade.isBaladeStarted == true && _selectedBalade != null)
            {
                _currenMode = MODE.CHRONO;
            }
            else
            {
                // The page shown before the pause is attached again below: its entry is taken off
                // first, so a resume does not add a second copy of it. A timed walk's page is not
                // taken off, as that would destroy it and stop its timer.
                FragmentManager.PopBackStackImmediate();
            }

			switch (_currenMode)
			{
				// AttachCarrouselFragment clears the back stack, so this ends with the carousel as
				// the only entry.
				case MODE.PACK:
					AttachCarrouselFragment(null);
					break;
				case MODE.POI:
					AttachFichePoiFragment(_selectedPoi);
					break;
				case MODE.BALADE:
					AttachFicheBaladeFragment(_selectedBalade);
					break;
                // AttachFicheBaladeFragment sets the mode back to BALADE, so the next resume takes
                // CHRONO again only if the walk is still started.
                case MODE.CHRONO:
                    AttachFicheBaladeFragment(_selectedBalade);
                    break;
                case MODE.SPONSOR:
					AttachFicheSponsorFragment(_selectedSponsor);
					break;
				case MODE.POIS:
					// POIS is only set by OpenListOfPOIs, so _selectedBalade here is the walk whose
					// POIs were listed.
					OpenListOfPOIs(_selectedBalade.pois);
					break;
                        
            }

			// Requests a collection of every generation of the managed heap on each resume.
			System.GC.Collect(System.GC.MaxGeneration);
		}

		/// <summary>
		/// The banner is added invisible and is shown only by AdLoadingCompleted; this activity is
		/// its response handler.
		/// </summary>
		public void LoadBannerAd()
		{
			LinearLayout linear = FindViewById<LinearLayout>(Resource.Id.linearbanner);

			int siteId = Customisation.SASSiteId();
			int templateId = Customisation.SASBannerId();
			string pageId = Customisation.SASFichePageId();

			Com.Galrelio.Android.Library.SASBannerView banner = new Com.Galrelio.Android.Library.SASBannerView(this);
			banner.LayoutParameters = new Android.Widget.RelativeLayout.LayoutParams(Android.Widget.RelativeLayout.LayoutParams.WrapContent, Android.Widget.RelativeLayout.LayoutParams.WrapContent);
			banner.Visibility = ViewStates.Invisible;
			linear.AddView(banner);

			// Create default image loader
			Android.Views.View defaultImageLoader = new Com.Galrelio.Android.Library.UI.SASRotatingImageLoader(this);
			banner.LoaderView = defaultImageLoader;


			banner.LoadAd(siteId, "" + pageId, templateId, true, string.Empty, this);

			// Kept so AttachBannerAd can move the same view into every newly inflated layout.
			bannerView = banner;
		}

		/// <summary>
		/// Null until LoadBannerAd runs, which happens only when OnCreate loads ads; AttachBannerAd
		/// and AdLoadingCompleted then do nothing with it.
		/// </summary>
		Com.Galrelio.Android.Library.SASBannerView bannerView;

		/// <summary>
		/// SetContentView replaces the whole view tree, so the banner loaded in OnCreate is moved
		/// into the linearbanner of the new layout.
		/// </summary>
		void AttachBannerAd()
		{
			if (bannerView == null)
				return;
			(bannerView.Parent as ViewGroup)?.RemoveView(bannerView);
			// A view can have only one parent, and AddView throws IllegalStateException otherwise,
			// hence the removal from the old layout just above.
			FindViewById<LinearLayout>(Resource.Id.linearbanner).AddView(bannerView);
		}
		/// <summary>
		/// OnCreate calls LoadInterstitialAd and then LoadVideoAd, and each assigns this field, so
		/// afterwards it holds the video-layer view.
		/// </summary>
		MySASInterstitialView interstitialView;
		private void LoadInterstitialAd()
		{
			Com.Galrelio.Android.Library.UI.SASAdView.EnableLogging();
			// These are static settings, so they apply to every SASAdView, the banner included;
			// LoadVideoAd sets the same values again.
			Com.Galrelio.Android.Library.UI.SASAdView.DefaultAdLoadingTimeout = 5*1000;

			int SiteId = Customisation.SASSiteId();
			int TemplateId = Customisation.SASInterstitialId();
			string PageId = Customisation.SASHomePageId();

			interstitialView = new MySASInterstitialView(this);

			// Create default image loader
			Android.Views.View intImageLoader = new Com.Galrelio.Android.Library.UI.SASRotatingImageLoader(this);
			intImageLoader.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1));
			interstitialView.LoaderView = intImageLoader;

			// Passing this as handler routes this ad's results to AdLoadingCompleted and
			// AdLoadingFailed as well.
			interstitialView.LoadAd(SiteId, "" + PageId, TemplateId, true, string.Empty, this);
		}

		private void LoadVideoAd()
		{
			Com.Galrelio.Android.Library.UI.SASAdView.EnableLogging();
			Com.Galrelio.Android.Library.UI.SASAdView.DefaultAdLoadingTimeout = 5 * 1000;

			int SiteId = Customisation.SASSiteId();
			int TemplateId = Customisation.SASVideoLayerId();
			string PageId = Customisation.SASHomePageId();

			interstitialView = new MySASInterstitialView(this);

			// Create default image loader
			Android.Views.View intImageLoader = new Com.Galrelio.Android.Library.UI.SASRotatingImageLoader(this);
			intImageLoader.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 1));
			interstitialView.LoaderView = intImageLoader;

			interstitialView.LoadAd(SiteId, "" + PageId, TemplateId, true, string.Empty, this);
		}

		#region SAS Ad
		/// <summary>
		/// Runs for all three loads that pass this activity as handler, not only the banner. Its
		/// one effect is making bannerView visible, done through RunOnUiThread because views must
		/// change on the UI thread.
		/// </summary>
		public void AdLoadingCompleted(Com.Galrelio.Android.Library.Model.SASAdElement element)
		{
			System.Console.WriteLine("Banner loading completed");
			RunOnUiThread(() => { if (bannerView != null) bannerView.Visibility = ViewStates.Visible; });
		}

		/// <summary>
		/// Failures are only logged, and the banner stays invisible.
		/// </summary>
		public void AdLoadingFailed(Java.Lang.Exception exception)
		{
			System.Console.WriteLine("Banner loading faild. Exception : " + exception);
		}
		#endregion

		#region fragment manager
		/// <summary>
		/// Attach a FragmentCarrousel
		/// </summary>
		private void AttachCarrouselFragment(Bundle savedInstanceState)
		{
			// Inflating again empties the screen and gives a new linearbanner, so the banner is
			// moved at once.
			SetContentView(Resource.Layout.ALaUne);
			AttachBannerAd();
			RequestedOrientation = ScreenOrientation.Portrait;

			// Without content_frame nothing is attached and _currenMode keeps its value.
			if (FindViewById(Resource.Id.content_frame) != null)
			{
				// If we're being restored from a previous state, then don't do anything
				//	and let the Activity (and FragmentManager) handle restore. Otherwise, we'll end 
				//	up with duplicated fragments that will overlap each other.
				if (savedInstanceState != null)
				{
					return;
				}

				FragmentCarrousel fragment = new FragmentCarrousel();
				// If a walk and a POI were both selected, the walk wins and the carousel scrolls
				// to it.
				if (_selectedBalade != null)
					fragment.ScrollToLastSelected(_selectedBalade);
				else if (_selectedPoi != null)
					fragment.ScrollToLastSelected(_selectedPoi);
				else if (_selectedSponsor != null)
					fragment.ScrollToLastSelected(_selectedSponsor);

				// The carousel is the only entry of the back stack: the pages above it are cleared.
				FragmentManager.PopBackStack(null, PopBackStackFlags.Inclusive);
				// Add the fragment to the content frame
				FragmentTransaction ft = this.FragmentManager.BeginTransaction();
				ft.Replace(Resource.Id.content_frame, fragment);
				// This makes the carousel entry 1 of the stack, which OnBackPressed relies on:
				// back from the carousel alone rebuilds it instead of leaving.
				ft.AddToBackStack(null);

				ft.SetTransition(FragmentTransit.FragmentFade);
				// Only the last SetTransition call takes effect, so pages open with FragmentOpen.
				ft.SetTransition(FragmentTransit.FragmentOpen);
				// Commit throws IllegalStateException once the activity state has been saved; the
				// detail pages use CommitAllowingStateLoss, which does not.
				ft.Commit();
				
				_currenMode = MODE.PACK;
			}
		}

		/// <summary>
		/// Attach a FragmentFicheBalade
		/// </summary>
		void AttachFicheBaladeFragment(Balade b)
		{
			// MainActivity.mainActivity is the context for the analytics instance here.
			var googleAnalytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker t = googleAnalytics.NewTracker(Customisation.Config("GA_KEY"));
			// The event label comes from _selectedBalade, not the parameter b. Every caller passes
			// that same field, and it must be non-null here.
			t.Send(new EventBuilder()
					.SetCategory("UI")
					.SetAction("Show Balade")
					.SetLabel(_selectedBalade.shortTitle + " " + _selectedBalade.secondTitle)
					.Build());

			// Add the fragment to the content frame
			FragmentTransaction ft = this.FragmentManager.BeginTransaction();
			FragmentFicheBalade fragment = new FragmentFicheBalade();

			Bundle settings = new Bundle();
			fragment.Arguments = settings;

            // The page gets DatabaseManager.Instance.MainPack, not _selectedPack.
            fragment.SetBalade(b, DatabaseManager.Instance.MainPack);
			ft.Replace(Resource.Id.content_frame, fragment);
			ft.AddToBackStack(null);

			ft.SetTransition(FragmentTransit.FragmentFade);
			ft.SetTransition(FragmentTransit.FragmentOpen);
			ft.CommitAllowingStateLoss();
			
			_currenMode = MODE.BALADE;
        }

		/// <summary>
		/// Attach a FragmentFichePOI
		/// </summary>
		void AttachFichePoiFragment(POI p)
		{
			var googleAnalytics = GoogleAnalytics.GetInstance(MainActivity.mainActivity);
			Tracker t = googleAnalytics.NewTracker(Customisation.Config("GA_KEY"));
			// The label comes from _selectedPoi, which every caller passes as p, so it must be
			// non-null.
			t.Send(new EventBuilder()
					.SetCategory("UI")
					.SetAction("Show POI")
					.SetLabel(_selectedPoi.title)
					.Build());

			// Sent whenever a walk was selected earlier in this activity, since _selectedBalade is
			// not cleared here.
			if (_selectedBalade != null)
			{
				t.Send(new EventBuilder()
						.SetCategory("UI")
						.SetAction("From Balade")
						.SetLabel(_selectedBalade.shortTitle + " " + _selectedBalade.secondTitle)
						.Build());
			}
			// Add the fragment to the content frame
			FragmentTransaction ft = this.FragmentManager.BeginTransaction();
			FragmentFichePOI fragment = new FragmentFichePOI();

			Bundle settings = new Bundle();
			fragment.Arguments = settings;
			
			fragment.SetPOI(p);
			ft.Replace(Resource.Id.content_frame, fragment);
			ft.AddToBackStack(null);

			ft.SetTransition(FragmentTransit.FragmentFade);
			ft.SetTransition(FragmentTransit.FragmentOpen);
			ft.CommitAllowingStateLoss();
			
			_currenMode = MODE.POI;
		}

		/// <summary>
		/// Attach a FragmentFicheSponsor
		/// </summary>
		void AttachFicheSponsorFragment(Sponsor s)
		{
			// Add the fragment to the content frame
			FragmentTransaction ft = this.FragmentManager.BeginTransaction();
			FragmentFicheSponsor fragment = new FragmentFicheSponsor();

			Bundle settings = new Bundle();
			fragment.Arguments = settings;

			fragment.SetSponsor(s);
			ft.Replace(Resource.Id.content_frame, fragment);
			ft.AddToBackStack(null);

			ft.SetTransition(FragmentTransit.FragmentFade);
			ft.SetTransition(FragmentTransit.FragmentOpen);
			ft.CommitAllowingStateLoss();
			
			_currenMode = MODE.SPONSOR;
		}

		/// <summary>
		/// Attach a FragmentSearchItem listing POIs
		/// </summary>
		public void OpenListOfPOIs(List<int> pois)
		{
			// Without content_frame nothing happens; a null list throws at ToArray.
			if (FindViewById(Resource.Id.content_frame) != null)
			{
				FragmentSearchItem fragment = new FragmentSearchItem();
				// ToArray copies the list, so later changes to the caller's list do not reach the
				// fragment.
				fragment.SetPOIItems(pois.ToArray());
				// Add the fragment to the content frame
				FragmentTransaction ft = this.FragmentManager.BeginTransaction();
				ft.Replace(Resource.Id.content_frame, fragment);
				ft.AddToBackStack(null);

				ft.SetTransition(FragmentTransit.FragmentFade);
				ft.SetTransition(FragmentTransit.FragmentOpen);
				ft.Commit();

				_currenMode = MODE.POIS;
			}
		}

		/// <summary>
		/// Attach a FragmentSearchItem listing balades
		/// </summary>
		public void OpenListOfBalades(List<int> balades)
		{
			if (FindViewById(Resource.Id.content_frame) != null)
			{
				FragmentSearchItem fragment = new FragmentSearchItem();
				fragment.SetBaladeItems(balades.ToArray());
				// Add the fragment to the content frame
				FragmentTransaction ft = this.FragmentManager.BeginTransaction();
				ft.Replace(Resource.Id.content_frame, fragment);
				ft.AddToBackStack(null);

				ft.SetTransition(FragmentTransit.FragmentFade);
				ft.SetTransition(FragmentTransit.FragmentOpen);
				ft.Commit();
			}
		}

		public void OpenListOfSponsors(List<int> sponsors)
		{


		}

		public void OpenListOfPacks(List<int> packs)
		{

		}

		/// <summary>
		/// The delayed lambda reads the field when it runs, not the parameter. Two selections
		/// within 500 ms therefore both attach the later walk, and two pages end up on the stack.
		/// </summary>
		public void OnBaladeSelected(Balade selected)
		{
			_selectedBalade = selected;
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					AttachFicheBaladeFragment(_selectedBalade);
				});
			});
		}

		public void OnPackSelected(Pack selected)
		{

		}

		/// <summary>
		/// Same flow as OnBaladeSelected, for a POI page.
		/// </summary>
		public void OnPOISelected(POI selected)
		{
			_selectedPoi = selected;
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					AttachFichePoiFragment(_selectedPoi);
				});
			});
		}

		/// <summary>
		/// Same flow again; the sponsor page sends no analytics event.
		/// </summary>
		public void OnSponsorSelected(Sponsor selected)
		{
			_selectedSponsor = selected;
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					AttachFicheSponsorFragment(_selectedSponsor);
				});
			});
		}

		/// <summary>
		/// Acts only from a walk or POI page. AttachIllustrationFragment waits another 500 ms, so
		/// the page appears after about 500 + 500 = 1000 ms, and ShowSpinner is called twice.
		/// </summary>
		public void OpenIllustrationFragment(Illustration ill)
		{
			if (ill == null)
				return;

			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI)
			{
				ShowSpinner("Chargement");
				Task.Factory.StartNew(() =>
				{
					System.Threading.Thread.Sleep(500);
					RunOnUiThread(() =>
					{
						AttachIllustrationFragment(ill);
					});
				});
			}
		}

		private void AttachIllustrationFragment(Illustration ill)
		{
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					// Add the fragment to the content frame
					FragmentTransaction ft = this.FragmentManager.BeginTransaction();
					FragmentIllustration fragment = new FragmentIllustration();

					Bundle settings = new Bundle();
					fragment.Arguments = settings;

					fragment.SetIllustration(ill);
					ft.Replace(Resource.Id.content_frame, fragment);
					ft.AddToBackStack(null);

					ft.SetTransition(FragmentTransit.FragmentFade);
					ft.SetTransition(FragmentTransit.FragmentOpen);
					ft.CommitAllowingStateLoss();
				});
			});
		}

		/// <summary>
		/// Goes through OpenInfosFragment to AttachInfosFragment; _currenMode is not changed.
		/// </summary>
		public void OnInfosClicked()
		{
			OpenInfosFragment();
		}

		public void OpenInfosFragment()
		{			
			AttachInfosFragment();
		}

		private void AttachInfosFragment()
		{
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					// Add the fragment to the content frame
					FragmentTransaction ft = this.FragmentManager.BeginTransaction();
					FragmentWebView fragment = new FragmentWebView();

					Bundle settings = new Bundle();
					fragment.Arguments = settings;

					ft.Replace(Resource.Id.content_frame, fragment);
					ft.AddToBackStack(null);

					ft.SetTransition(FragmentTransit.FragmentFade);
					ft.SetTransition(FragmentTransit.FragmentOpen);
					ft.CommitAllowingStateLoss();
				});
			});
		}

		/// <summary>
		/// Logs the current mode, then acts only from a walk or POI page and ignores the call
		/// elsewhere.
		/// </summary>
		public void OpenCommentFragment(BDDObject obj)
		{
			System.Console.WriteLine("OpenCommentFragment A Laune !"+_currenMode);
			if (obj == null)
				return;

			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI)
			{
				AttachCommentFragment(obj);
			}
		}
		/// <summary>
		/// Same mode rule as OpenCommentFragment, for the comment list.
		/// </summary>
		public void OpenCommentListFragment(BDDObject obj)
		{
			if (obj == null)
				return;

			if (_currenMode == MODE.BALADE || _currenMode == MODE.POI)
			{
				AttachCommentListFragment(obj);
			}
		}

		/// <summary>
		/// The arguments Bundle is empty; the object reaches the fragment only through setObject,
		/// which runs before the transaction.
		/// </summary>
		private void AttachCommentFragment(BDDObject obj)
		{
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					// Add the fragment to the content frame
					FragmentTransaction ft = this.FragmentManager.BeginTransaction();
					FragmentComment fragment = new FragmentComment();

					Bundle settings = new Bundle();
					fragment.Arguments = settings;
					fragment.setObject(obj);

					ft.Replace(Resource.Id.content_frame, fragment);
					ft.AddToBackStack(null);

					ft.SetTransition(FragmentTransit.FragmentFade);
					ft.SetTransition(FragmentTransit.FragmentOpen);
					ft.CommitAllowingStateLoss();
				});
			});
		}

		/// <summary>
		/// Same 500 ms delayed flow as AttachCommentFragment, pushing the comment list for obj.
		/// </summary>
		private void AttachCommentListFragment(BDDObject obj)
		{
			ShowSpinner("Chargement");
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				RunOnUiThread(() =>
				{
					// Add the fragment to the content frame
					FragmentTransaction ft = this.FragmentManager.BeginTransaction();
					FragmentCommentList fragment = new FragmentCommentList();

					Bundle settings = new Bundle();
					fragment.Arguments = settings;
					fragment.setObject(obj);

					ft.Replace(Resource.Id.content_frame, fragment);
					ft.AddToBackStack(null);

					ft.SetTransition(FragmentTransit.FragmentFade);
					ft.SetTransition(FragmentTransit.FragmentOpen);
					ft.CommitAllowingStateLoss();
				});
			});
		}
		#endregion
	}
}
