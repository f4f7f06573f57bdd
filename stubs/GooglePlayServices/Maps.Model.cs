// Stand-in for Google Play Services' com.google.android.gms.maps.model (binding namespace
// Android.Gms.Maps.Model): positions, bounds, camera positions, marker and polyline options and
// the markers and polylines a GoogleMap keeps. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		/// <summary>Latitude clamped to [-90, 90], longitude wrapped to [-180, 180), as Google Maps does.</summary>
		public LatLng(double latitude, double longitude)
		{
			Latitude = Math.Max(-90.0, Math.Min(90.0, latitude));
			Longitude = -180.0 <= longitude && longitude < 180.0 ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
		}

		public double Latitude { get; private set; }

		public double Longitude { get; private set; }

		public override string ToString()
		{
			return Latitude.ToString("0.00000", CultureInfo.InvariantCulture) + "," + Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
		}
	}

	public class LatLngBounds : Java.Lang.Object
	{
		/// <summary>
		/// Unlike Google Maps, which throws IllegalArgumentException when the northeast latitude is
		/// below the southwest one, this stub makes no such check.
		/// </summary>
		public LatLngBounds(LatLng southwest, LatLng northeast)
		{
			Southwest = southwest;
			Northeast = northeast;
		}

		public LatLng Southwest { get; private set; }

		public LatLng Northeast { get; private set; }

		public LatLng Center {
			// Longitudes are simply averaged, even for bounds that cross the 180th meridian. For a
			// southwest of 170 and a northeast of -170, this stub gives 0. Google Maps gives (-170
			// + 360 + 170) / 2 = 180, which wraps to -180.
			get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); }
		}

		public override string ToString()
		{
			return Southwest + " - " + Northeast;
		}

		public class Builder : Java.Lang.Object
		{
			private double south = double.PositiveInfinity, north = double.NegativeInfinity;
			private double west = double.PositiveInfinity, east = double.NegativeInfinity;

			/// <summary>
			/// Plain min and max are used on longitude. Points at 170 and -170 give west -170 and
			/// east 170, a span of 340 degrees. Google Maps takes the shorter 20-degree span across
			/// the 180th meridian.
			/// </summary>
			public Builder Include(LatLng point)
			{
				south = Math.Min(south, point.Latitude);
				north = Math.Max(north, point.Latitude);
				west = Math.Min(west, point.Longitude);
				east = Math.Max(east, point.Longitude);
				return this;
			}

			/// <summary>Throws, as Google Maps does, when no point was included.</summary>
			public LatLngBounds Build()
			{
				if (double.IsInfinity(south))
					throw new Java.Lang.Exception("java.lang.IllegalStateException: no included points");
				return new LatLngBounds(new LatLng(south, west), new LatLng(north, east));
			}
		}
	}

	public class VisibleRegion : Java.Lang.Object
	{
		internal VisibleRegion(LatLngBounds bounds)
		{
			LatLngBounds = bounds;
		}

		public LatLngBounds LatLngBounds { get; private set; }
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
		{
			Target = target;
			Zoom = zoom;
			Tilt = tilt;
			Bearing = bearing;
		}

		public LatLng Target { get; private set; }

		public float Zoom { get; private set; }

		public float Tilt { get; private set; }

		public float Bearing { get; private set; }

		public static Builder InvokeBuilder()
		{
			return new Builder();
		}

		public sealed class Builder : Java.Lang.Object
		{
			private LatLng target = new LatLng(0, 0);
			private float zoom, tilt, bearing;

			public Builder Target(LatLng location)
			{
				target = location;
				return this;
			}

			public Builder Zoom(float value)
			{
				zoom = value;
				return this;
			}

			public Builder Tilt(float value)
			{
				tilt = value;
				return this;
			}

			public Builder Bearing(float value)
			{
				bearing = value;
				return this;
			}

			public CameraPosition Build()
			{
				return new CameraPosition(target, zoom, tilt, bearing);
			}
		}
	}

	/// <summary>A marker's icon: kept as what it was made from (a file path or a default pin's hue).</summary>
	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal BitmapDescriptor(string description)
		{
			Description = description;
		}

		internal string Description { get; private set; }
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromPath(string absolutePath)
		{
			return new BitmapDescriptor("icon " + System.IO.Path.GetFileName(absolutePath ?? ""));
		}

		public static BitmapDescriptor DefaultMarker()
		{
			return new BitmapDescriptor("default pin");
		}

		public static BitmapDescriptor DefaultMarker(float hue)
		{
			return new BitmapDescriptor("default pin hue " + hue.ToString(CultureInfo.InvariantCulture));
		}
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position { get; private set; }

		internal string Title { get; private set; }

		internal string Snippet { get; private set; }

		internal BitmapDescriptor Icon { get; private set; }

		public MarkerOptions SetPosition(LatLng position)
		{
			Position = position;
			return this;
		}

		public MarkerOptions SetTitle(string title)
		{
			Title = title;
			return this;
		}

		public MarkerOptions SetSnippet(string snippet)
		{
			Snippet = snippet;
			return this;
		}

		public MarkerOptions InvokeIcon(BitmapDescriptor icon)
		{
			Icon = icon;
			return this;
		}
	}

	public sealed class Marker : Java.Lang.Object
	{
		internal Marker(string id, MarkerOptions options)
		{
			Id = id;
			Position = options.Position ?? new LatLng(0, 0);
			Title = options.Title;
			Snippet = options.Snippet;
			Icon = options.Icon;
		}

		/// <summary>"m0", "m1" ... in the order the markers were added to their map.</summary>
		public string Id { get; private set; }

		public LatLng Position { get; private set; }

		public string Title { get; private set; }

		public string Snippet { get; private set; }

		internal BitmapDescriptor Icon;
	}

	public sealed class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> points = new List<LatLng>();

		internal int Color { get; private set; } = unchecked((int)0xFF000000);

		internal float Width { get; private set; } = 10f;

		public PolylineOptions Add(LatLng point)
		{
			points.Add(point);
			return this;
		}

		public PolylineOptions InvokeColor(int color)
		{
			Color = color;
			return this;
		}

		public PolylineOptions InvokeWidth(float width)
		{
			Width = width;
			return this;
		}
	}

	public sealed class Polyline : Java.Lang.Object
	{
		internal Polyline(string id, PolylineOptions options)
		{
			Id = id;
			Points = new List<LatLng>(options.points);
			Color = options.Color;
			Width = options.Width;
		}

		/// <summary>"pl0", "pl1" ... in the order the lines were added to their map.</summary>
		public string Id { get; private set; }

		internal IList<LatLng> Points { get; private set; }

		internal int Color { get; private set; }

		internal float Width { get; private set; }
	}
}
