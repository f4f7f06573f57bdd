// Stand-in for Google Play Services' com.google.android.gms.maps (binding namespace
// Android.Gms.Maps): MapFragment, GoogleMap, its settings, camera updates and location source.
// A map keeps its state (type, camera, markers, lines, my location, listeners) and its view prints
// that state on the device's screen; "tap ID N" on the map clicks the info window of marker N.
// Nothing is drawn and no tile is fetched.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Gms.Maps
{
	public interface ILocationSourceOnLocationChangedListener : IJavaObject
	{
		void OnLocationChanged(Location location);
	}

	public interface ILocationSource : IJavaObject
	{
		void Activate(ILocationSourceOnLocationChangedListener listener);

		void Deactivate();
	}

	public sealed class UiSettings : Java.Lang.Object
	{
		public bool ZoomControlsEnabled { get; set; }

		public bool CompassEnabled { get; set; } = true;

		public bool MyLocationButtonEnabled { get; set; } = true;
	}

	/// <summary>Options for a map made from them; the app makes them but gives them to no map.</summary>
	public sealed class GoogleMapOptions : Java.Lang.Object
	{
		public GoogleMapOptions InvokeMapType(int mapType)
		{
			return this;
		}

		public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled)
		{
			return this;
		}

		public GoogleMapOptions InvokeCompassEnabled(bool enabled)
		{
			return this;
		}
	}

	/// <summary>A move of the camera, worked out against the map it is applied to.</summary>
	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal readonly Func<GoogleMap, CameraPosition> Apply;

		internal CameraUpdate(Func<GoogleMap, CameraPosition> apply)
		{
			Apply = apply;
		}
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition)
		{
			return new CameraUpdate(map => cameraPosition);
		}

		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
		{
			return new CameraUpdate(map => new CameraPosition(latLng, zoom, map.CameraPosition.Tilt, map.CameraPosition.Bearing));
		}

		/// <summary>The bounds fitted into the map's own size, less the padding on each side.</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
		{
			return new CameraUpdate(map => MapGeometry.Fit(bounds, map.WidthPixels, map.HeightPixels, padding, map.Density));
		}

		/// <summary>The bounds fitted into a box of width x height pixels, less the padding on each side.</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
		{
			return new CameraUpdate(map => MapGeometry.Fit(bounds, width, height, padding, map.Density));
		}
	}

	public sealed class Projection : Java.Lang.Object
	{
		private readonly GoogleMap map;

		internal Projection(GoogleMap map)
		{
			this.map = map;
		}

		/// <summary>The area that the camera shows in the map's size (tilt and bearing left aside).</summary>
		public VisibleRegion VisibleRegion {
			get { return new VisibleRegion(MapGeometry.Visible(map.CameraPosition, map.WidthPixels, map.HeightPixels, map.Density)); }
		}
	}

	/// <summary>Web Mercator sums: Google Maps' world is 256 dp wide at zoom 0.</summary>
	internal static class MapGeometry
	{
		private static double MercatorY(double latitude)
		{
			double lat = Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180;
			return Math.Log(Math.Tan(Math.PI / 4 + lat / 2));
		}

		private static double Latitude(double mercatorY)
		{
			return (2 * Math.Atan(Math.Exp(mercatorY)) - Math.PI / 2) * 180 / Math.PI;
		}

		internal static CameraPosition Fit(LatLngBounds bounds, int width, int height, int padding, float density)
		{
			double w = Math.Max(1, width - 2 * padding) / density;
			double h = Math.Max(1, height - 2 * padding) / density;
			double lngSpan = bounds.Northeast.Longitude - bounds.Southwest.Longitude;
			if (lngSpan < 0)
				lngSpan += 360;
			double ySpan = MercatorY(bounds.Northeast.Latitude) - MercatorY(bounds.Southwest.Latitude);
			double zoomX = lngSpan > 0 ? Math.Log(w / 256 * 360 / lngSpan, 2) : 21;
			double zoomY = ySpan > 0 ? Math.Log(h / 256 * 2 * Math.PI / ySpan, 2) : 21;
			float zoom = (float)Math.Max(2, Math.Min(21, Math.Min(zoomX, zoomY)));
			double centerY = (MercatorY(bounds.Northeast.Latitude) + MercatorY(bounds.Southwest.Latitude)) / 2;
			double centerLng = bounds.Southwest.Longitude + lngSpan / 2;
			return new CameraPosition(new LatLng(Latitude(centerY), centerLng), zoom, 0, 0);
		}

		internal static LatLngBounds Visible(CameraPosition camera, int width, int height, float density)
		{
			double scale = 256 * Math.Pow(2, camera.Zoom);
			double lngSpan = Math.Min(360, width / density / scale * 360);
			double ySpan = height / density / scale * 2 * Math.PI;
			double y = MercatorY(camera.Target.Latitude);
			return new LatLngBounds(
				new LatLng(Latitude(y - ySpan / 2), camera.Target.Longitude - lngSpan / 2),
				new LatLng(Latitude(y + ySpan / 2), camera.Target.Longitude + lngSpan / 2));
		}
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNormal = 1;
		public const int MapTypeHybrid = 4;

		public interface IOnInfoWindowClickListener : IJavaObject
		{
			void OnInfoWindowClick(Marker marker);
		}

		public class MyLocationButtonClickEventArgs : EventArgs
		{
		}

		public class MyLocationChangeEventArgs : EventArgs
		{
			public MyLocationChangeEventArgs(Location location)
			{
				Location = location;
			}

			public Location Location { get; private set; }
		}

		private readonly View view;
		private readonly List<Marker> markers = new List<Marker>();
		private readonly List<Polyline> polylines = new List<Polyline>();
		private readonly LocationListener locationListener;
		private IOnInfoWindowClickListener infoWindowClickListener;
		private bool myLocationEnabled;
		private ILocationSource locationSource;
		private ILocationSource activeSource;
		private bool resumed;
		private Location myLocation;

		internal GoogleMap(View view)
		{
			this.view = view;
			locationListener = new LocationListener(this);
			UiSettings = new UiSettings();
			CameraPosition = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
		}

		public int MapType { get; set; } = MapTypeNormal;

		public UiSettings UiSettings { get; private set; }

		public CameraPosition CameraPosition { get; private set; }

		public Projection Projection {
			get { return new Projection(this); }
		}

		/// <summary>The my-location layer: with a location source set, the map takes its fixes while it is on screen.</summary>
		public bool MyLocationEnabled {
			get { return myLocationEnabled; }
			set {
				myLocationEnabled = value;
				UpdateLocationSource();
			}
		}

		// The device has no my-location button to press: this event never fires.
#pragma warning disable CS0067
		public event EventHandler<MyLocationButtonClickEventArgs> MyLocationButtonClick;
#pragma warning restore CS0067

		public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;

		public void SetLocationSource(ILocationSource source)
		{
			if (source == locationSource)
				return;
			if (activeSource != null)
			{
				activeSource.Deactivate();
				activeSource = null;
			}
			locationSource = source;
			UpdateLocationSource();
		}

		public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener)
		{
			infoWindowClickListener = listener;
		}

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker("m" + markers.Count, options);
			markers.Add(marker);
			return marker;
		}

		public Polyline AddPolyline(PolylineOptions options)
		{
			var polyline = new Polyline("pl" + polylines.Count, options);
			polylines.Add(polyline);
			return polyline;
		}

		public void MoveCamera(CameraUpdate update)
		{
			CameraPosition = update.Apply(this);
		}

		/// <summary>No animation: the camera is where the animation would end.</summary>
		public void AnimateCamera(CameraUpdate update)
		{
			MoveCamera(update);
		}

		// The map's size on the screen: its view's, else the display's.

		internal float Density {
			get {
				var metrics = view.Context?.Resources?.DisplayMetrics;
				return metrics != null && metrics.Density > 0 ? metrics.Density : 1f;
			}
		}

		internal int WidthPixels {
			get { return view.Width > 0 ? view.Width : (view.Context?.Resources?.DisplayMetrics?.WidthPixels ?? 1080); }
		}

		internal int HeightPixels {
			get { return view.Height > 0 ? view.Height : (view.Context?.Resources?.DisplayMetrics?.HeightPixels ?? 1920); }
		}

		// The map fragment tells the map when it is on screen: the location source runs only then.

		internal void SetResumed(bool value)
		{
			resumed = value;
			UpdateLocationSource();
		}

		private void UpdateLocationSource()
		{
			bool wanted = myLocationEnabled && resumed && locationSource != null;
			if (wanted && activeSource == null)
			{
				activeSource = locationSource;
				activeSource.Activate(locationListener);
			}
			else if (!wanted && activeSource != null)
			{
				ILocationSource source = activeSource;
				activeSource = null;
				source.Deactivate();
			}
		}

		private void OnMyLocation(Location location)
		{
			if (activeSource == null || location == null)
				return;
			myLocation = location;
			var handler = MyLocationChange;
			if (handler != null)
				handler(this, new MyLocationChangeEventArgs(location));
		}

		private sealed class LocationListener : Java.Lang.Object, ILocationSourceOnLocationChangedListener
		{
			private readonly GoogleMap map;

			public LocationListener(GoogleMap map)
			{
				this.map = map;
			}

			public void OnLocationChanged(Location location)
			{
				map.OnMyLocation(location);
			}
		}

		/// <summary>The device's tap on marker N: its info window opens and is clicked.</summary>
		internal bool ClickInfoWindow(int index)
		{
			if (index < 0 || index >= markers.Count)
				return false;
			if (infoWindowClickListener != null)
				infoWindowClickListener.OnInfoWindowClick(markers[index]);
			return true;
		}

		private static string Number(double value, string format)
		{
			return value.ToString(format, CultureInfo.InvariantCulture);
		}

		internal string Describe()
		{
			var text = new StringBuilder();
			string[] types = { "none", "normal", "satellite", "terrain", "hybrid" };
			text.Append("google map (").Append(MapType >= 0 && MapType < types.Length ? types[MapType] : "type " + MapType).Append(")");
			text.Append(" camera ").Append(CameraPosition.Target).Append(" zoom ").Append(Number(CameraPosition.Zoom, "0.0"));
			if (CameraPosition.Tilt != 0 || CameraPosition.Bearing != 0)
				text.Append(" tilt ").Append(Number(CameraPosition.Tilt, "0")).Append(" bearing ").Append(Number(CameraPosition.Bearing, "0"));
			if (myLocationEnabled)
			{
				text.Append("; my location ");
				text.Append(myLocation != null ? Number(myLocation.Latitude, "0.00000") + "," + Number(myLocation.Longitude, "0.00000") : "unknown");
			}
			for (int i = 0; i < markers.Count; i++)
			{
				Marker m = markers[i];
				text.Append("\nmarker ").Append(i).Append(" [").Append(m.Id).Append("] \"").Append(m.Title).Append("\" ").Append(m.Position);
				if (!string.IsNullOrEmpty(m.Snippet))
					text.Append(" - info: ").Append(m.Snippet);
				if (m.Icon != null)
					text.Append(" (").Append(m.Icon.Description).Append(")");
			}
			foreach (Polyline line in polylines)
			{
				text.Append("\nline [").Append(line.Id).Append("] ").Append(line.Points.Count).Append(" points");
				if (line.Points.Count > 0)
					text.Append(" from ").Append(line.Points[0]).Append(" to ").Append(line.Points[line.Points.Count - 1]);
				text.Append(", color #").Append(line.Color.ToString("X8")).Append(", width ").Append(Number(line.Width, "0.#"));
			}
			return text.ToString();
		}
	}

	/// <summary>The view of a map fragment: it holds the map and shows its state on the device's screen.</summary>
	internal sealed class GoogleMapView : View
	{
		public GoogleMapView(Context context) : base(context)
		{
			Map = new GoogleMap(this);
		}

		public GoogleMap Map { get; private set; }

		public override string DescribeForScreen()
		{
			return Map.Describe();
		}

		/// <summary>"tap ID N": a click on the info window of marker N.</summary>
		public override bool PerformItemTap(int index)
		{
			return Map.ClickInfoWindow(index);
		}
	}

	public class MapFragment : Android.App.Fragment
	{
		private GoogleMapView mapView;

		/// <summary>The fragment's map, null until its view is created.</summary>
		public GoogleMap Map {
			get { return mapView != null ? mapView.Map : null; }
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			mapView = new GoogleMapView(Activity);
			return mapView;
		}

		public override void OnResume()
		{
			base.OnResume();
			if (mapView != null)
				mapView.Map.SetResumed(true);
		}

		public override void OnPause()
		{
			if (mapView != null)
				mapView.Map.SetResumed(false);
			base.OnPause();
		}

		public override void OnDestroyView()
		{
			if (mapView != null)
				mapView.Map.SetResumed(false);
			mapView = null;
			base.OnDestroyView();
		}
	}
}
