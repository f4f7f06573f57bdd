/*
 * Launcher activity that shows a splash background picked from the package name, then starts
 * MainActivity through PeriodicRunner. LaunchMain and OnDestroy both cancel the shared token,
 * which stops further runs and drops a pending start once the splash is closed.
 */
using System;
using System.Threading;

using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;

namespace telverio
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack, so going back from MainActivity does not
    /// return here.
    /// </summary>
    [Activity (MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true)]
    public class SplashActivity : Android.App.Activity
    {
        protected CancellationTokenSource launchToken;

        public SplashActivity ()
        {
        }

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            RequestWindowFeature (WindowFeatures.NoTitle);
            // For example, the package "com.example.app" looks up the drawable
            // "com_example_app_splash".
            string resource_name = PackageName.ToLower ().Replace (".", "_") + "_splash";
            int resourceId = Resources.GetIdentifier (resource_name, "drawable", PackageName);
            this.Window.SetBackgroundDrawableResource (resourceId);

            // Created once per instance, and shared by the periodic runner, LaunchMain and
            // OnDestroy.
            if (launchToken == null) {
                launchToken = new CancellationTokenSource ();
            }

            // The action goes to PeriodicRunner with the token and two five-second spans.
            PeriodicRunner.DoPeriodicWorkAsync (
                () => {
                    LaunchMain ();
                }, TimeSpan.FromSeconds (5), TimeSpan.FromSeconds (5), launchToken.Token
            );
        }

        /// <summary>
        /// A splash closed before its delay (back) cancels the pending start of MainActivity.
        /// </summary>
        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            launchToken.Cancel ();
        }

        protected void LaunchMain()
        {

            // Cancelled before StartActivity, so later runs of the periodic work are stopped.
            launchToken.Cancel ();

            StartActivity (typeof(MainActivity));
        }
    }
}
