/*
 * Shows the update-ready screen. Its exit button restarts the app by scheduling MainActivity
 * through AlarmManager about 100 ms ahead and then ending the process. On resume it shows the
 * search box view and hides the scroll, detail and result views.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace telverio
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class ActivityUpdateAvailable : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.UpdateReady);
			RequestedOrientation = ScreenOrientation.Portrait;

			using (var exitBtn = FindViewById (Resource.Id.exit_btn)) {
				exitBtn.Click += (sender, e) => {
					Intent i = new Intent (this, new MainActivity ().Class);  //your class
					int mPendingIntentId = 123456;
					// CancelCurrent drops any earlier pending intent with the same request code,
					// so only this launch is scheduled. The alarm fires after Environment.Exit has
					// ended the process, and the app starts fresh.
					PendingIntent mPendingIntent = PendingIntent.GetActivity (this, mPendingIntentId, i, PendingIntentFlags.CancelCurrent);
					AlarmManager mgr = (AlarmManager)GetSystemService (Context.AlarmService);
					mgr.Set (AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis () + 100, mPendingIntent);
					System.Environment.Exit (0);
				};
			}
				

		}
        	

		protected override void OnResume()
		{
			base.OnResume();

			Android.Views.View searchBox = FindViewById(Resource.Id.fragmentRechercheBox);
			Android.Views.View scrollmain = FindViewById(Resource.Id.fragmentScroll);
			Android.Views.View fragmentDetail = FindViewById(Resource.Id.fragmentDetail);
			Android.Views.View fragmentResult = FindViewById(Resource.Id.fragmentResultList);
			SearchView searchView = FindViewById<SearchView>(Resource.Id.fragmentRechercheBox_searchView);

			// If we are here ; we are in search settings
			searchBox.Visibility = ViewStates.Visible;
			scrollmain.Visibility = ViewStates.Gone ;
			fragmentDetail.Visibility = ViewStates.Gone;
			fragmentResult.Visibility = ViewStates.Gone;

			GC.Collect(GC.MaxGeneration);
		}
	}
}
