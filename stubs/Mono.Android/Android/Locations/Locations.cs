// Stand-in for Android's android.location: the location manager hands the device's fixes (the
// device console's "gps LAT LON") to the listeners that asked for updates.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Locations
{
	public enum Accuracy { Fine = 1, Coarse = 2 }

	public enum Power { Low = 1, Medium = 2, High = 3 }

	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }

		public Power PowerRequirement { get; set; }
	}

	public class Location : Java.Lang.Object
	{
		public Location(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		/// <summary>
		/// This stub measures on a sphere and fills only results[0]; Android uses the WGS84
		/// ellipsoid and also writes bearings into results[1] and results[2] when the array is long
		/// enough.
		/// </summary>
		public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
		{
			const double R = 6371008.8;
			double p1 = startLatitude * Math.PI / 180, p2 = endLatitude * Math.PI / 180;
			double dp = p2 - p1, dl = (endLongitude - startLongitude) * Math.PI / 180;
			double a = Math.Sin(dp / 2) * Math.Sin(dp / 2) + Math.Cos(p1) * Math.Cos(p2) * Math.Sin(dl / 2) * Math.Sin(dl / 2);
			results[0] = (float)(2 * R * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
		}
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		private readonly List<ILocationListener> listeners = new List<ILocationListener>();

		/// <summary>
		/// Always gps here, whatever the criteria; Android chooses by them and can return null.
		/// </summary>
		public string GetBestProvider(Criteria criteria, bool enabledOnly)
		{
			return GpsProvider;
		}

		public bool IsProviderEnabled(string provider)
		{
			return true;
		}

		/// <summary>
		/// The provider, minTime and minDistance are ignored here; Android throttles updates by
		/// them.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			if (!listeners.Contains(listener))
				listeners.Add(listener);
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			listeners.Remove(listener);
		}

		/// <summary>Stand-in: a fix of the device, handed to the listeners on the UI thread.</summary>
		public void Deliver(double latitude, double longitude)
		{
			var location = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude };
			new Handler(Looper.MainLooper).Post(() => {
				foreach (ILocationListener listener in listeners.ToList())
					listener.OnLocationChanged(location);
			});
		}
	}
}
