/*
 * Shows the infos page. A web view loads the URL from the InfosPage config key on every resume,
 * and a text view shows text that UIManager pushes through InfoUpdate. The fragment is registered
 * as an infos listener from attach until detach. The search bar is hidden, the title is Infos, and
 * the query callbacks do nothing.
 */
using System;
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

namespace telverio
{
	public class FragmentWebView : SBFragment, ISearchListener, InfosListener, SearchView.IOnQueryTextListener
	{
		ViewGroup _container;
		public FragmentWebView()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var rootView = inflater.Inflate(Resource.Layout.FragmentWebView, container, false);
			this._container = container;


			// The text view is looked for in the container first; if it is not found there, the
			// inflated root becomes the lookup root for later calls.
			TextView textView = _container.FindViewById<TextView>(Resource.Id.textViewForDonate);
			if (textView == null)
			{
				_container = (ViewGroup)rootView;
			}

			UITools.ChangeFont(this.Activity, rootView, MainActivity.HelveticaFont);
			UIManager.Instance.RegisterInfosListener(this);
			return rootView;
		}

		public override void OnResume()
		{
			base.OnResume();

			MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.INFOS);
			MainActivity.mainActivity.RegisterSearchCallback(this);

			WebView contentWebView = this._container.FindViewById<WebView>(Resource.Id.webview);
			contentWebView.LoadUrl(Customisation.Config("InfosPage"));

		}

		public override void OnAttach(Android.App.Activity activity)
		{
			base.OnAttach(activity);
			UIManager.Instance.RegisterInfosListener(this);
		}

		public override void OnDetach()
		{
			base.OnDetach();
			UIManager.Instance.UnregisterInfosListener(this);
		}

		public void InfoUpdate(string txt)
		{
			if (this.Activity != null)
			{
				// Nothing happens when the fragment is detached. Otherwise the change is posted to
				// the UI thread, so callers on any thread can use this, and a missing text view is
				// ignored.
				this.Activity.RunOnUiThread(new Action(() =>
				{
					TextView textViewInfos = _container.FindViewById<TextView>(Resource.Id.textViewForDonate);
					if (textViewInfos != null)
					{
						textViewInfos.Text = txt;
						textViewInfos.RefreshDrawableState();
					}
				}));
			}
		}


		#region ISearchListener implementation

		public bool ShowSearch()
		{
			return false;
		}

		public bool ShowAdvancedSearch()
		{
			return false;
		}

		public string GetTitle()
		{
			return "Infos";
		}

		public bool OnQueryTextChange(string newText)
		{
			return true;
		}

		public bool OnQueryTextSubmit(string query)
		{
			return true;
		}
		#endregion
	}
}
