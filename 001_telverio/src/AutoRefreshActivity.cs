using System;
using Android.App;
using Android.OS;
using System.Threading;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace telverio
{
	// Classe de référence pour une activité qui peut être rafraichie dans son bon fonctionnement
	// La méthode ci-dessous surchargé en cas de changement permet de refresh
	public class AutoRefreshActivity : Activity, BaseUpdateListener
	{
		/// <summary>
		/// Created on resume and cancelled and cleared on pause, so only one refresh loop runs
		/// while visible.
		/// </summary>
		protected CancellationTokenSource refreshToken;
		public static String REFRESH_TAG = "####";
		public static String REFRESH_TAG_BIG = "####BBBIIIGGG";
		public static String SEARCH_TAG_BIG = "BBBIIIGGG";

		SpinnerDialog progressDialog;

		protected override void OnCreate(Bundle b){
			base.OnCreate (b);

			// Registered on creation and unregistered on destroy, so BaseUpdate reaches only live
			// activities.
			UIManager.Instance.RegisterBaseUpdateListener (this);

			// The spinner is shown as soon as the activity is created; subclasses must call
			// HideSpinner once loading is done.
			progressDialog = new SpinnerDialog (this);
			progressDialog.Show();
			ShowSpinner ();
		}

		public virtual void BaseUpdate (){
		}

		// Show the progress spinner
		public void ShowSpinnerAndCallCB(String txt = "Chargement", Func<Object> cb = null){
			if (cb != null) {
				progressDialog.SetMessage (txt);
				progressDialog.ShowSpinnerAndCallCB (cb);
			}else
				ShowSpinner (txt);
		}

		public void ShowSpinner(String txt = "Chargement"){
			progressDialog.SetMessage (txt);
			progressDialog.ShowSpinner ();
		}

		// Hide progress spinner.
		public void HideSpinner() {
			if (progressDialog.IsShowing)
				progressDialog.Dismiss ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			UIManager.Instance.UnregisterBaseUpdateListener (this);
			HideSpinner ();
		}

		// Timer pour le rafraichissement de l'activité
		protected override void OnResume(){
			base.OnResume ();

			if (refreshToken == null)
				refreshToken = new CancellationTokenSource ();

			// Every 5 seconds, after a first 5 second delay, image views in the content tree are
			// walked again.
			PeriodicRunner.DoPeriodicWorkAsync (() => {
				RefreshView (FindViewById (Android.Resource.Id.Content));
			},
				TimeSpan.FromSeconds (5),
				TimeSpan.FromSeconds (5),
				refreshToken.Token);

			GC.Collect (GC.MaxGeneration);
		}

		// On annule l'animation d'actualisation quand l'activitée n'est plus visible pour économiser la batterie
		protected override void OnPause(){
			base.OnPause ();
			// Cancelling stops the periodic loop; OnResume then makes a new source.
			refreshToken.Cancel ();
			refreshToken = null;
		}

		// Méthode de refresh commune : Actualize les bannieres et les éléments à jour dans les vues pour associer les taches des imageViews avec les ImageButtons correspondant.
		// Associe aussi les tags SEARCH aux autres pour pouvoir charger directement les vesions précédentes des éléments en cas de rafraichissement
		protected void RefreshView(View v){
			// Skipped while another window or dialog has focus, such as the spinner.
			if (!HasWindowFocus) {
				return;
			}

			if (v is ViewGroup) {
				ViewGroup group = v as ViewGroup;
				for (int count = group.ChildCount, i = 0; i < count; i++) {
					RefreshView (group.GetChildAt (i));
				}
			} else if (v is ImageView) {
				ImageView imageView = v as ImageView;
				if (imageView.Tag != null) {
					String tag = (String)imageView.Tag;
					// Only image views whose tag starts with "####" are reloaded; the URL is the
					// rest of the tag with every "BBBIIIGGG" removed, so "####BBBIIIGGGx" gives
					// "x".
					if (tag.StartsWith (REFRESH_TAG)) {
						String url = tag.Substring (REFRESH_TAG.Length).Replace (SEARCH_TAG_BIG, String.Empty);
						UrlImageViewHelper.ExtensionMethods.SetUrlDrawable (imageView, url, MainActivity.default_icon);
						imageView.Invalidate ();
					}
				}
			}
		}
	}
}
