/*
 * Shows a normal Google map with zoom controls, compass and a my-location layer fed by the main
 * activity, then tells its owner through OnMapReady. It registers for base updates once its view
 * exists and unregisters when destroyed.
 */
using Android.App;
using Android.Gms.Maps;
using Android.OS;
using Android.Content;

namespace telverio
{
	class MapFragment2DWithCallBack : MapFragment, BaseUpdateListener
	{
		public IOnCompleteMapListener mListener;

		public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			if (Map != null)
			{
				Map.MapType = GoogleMap.MapTypeNormal;
				Map.UiSettings.ZoomControlsEnabled = true;
				Map.UiSettings.CompassEnabled = true;
                Map.MyLocationEnabled = true;
                Map.UiSettings.MyLocationButtonEnabled = true;
                Map.SetLocationSource(MainActivity.mainActivity);
            }
            // The owner is told even when Map is null; it then finds no map and leaves its setup
            // for a later call.
            if (mListener != null)
			{
				mListener.OnMapReady();
			}
			UIManager.Instance.RegisterBaseUpdateListener(this);
		}

		public override void OnDestroy()
		{
			UIManager.Instance.UnregisterBaseUpdateListener(this);
			base.OnDestroy();
			UITools.RecyclesBitmaps(this.View);
		}

		public virtual void BaseUpdate()
		{
		}
	}
}
