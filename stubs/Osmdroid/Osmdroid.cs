// Stand-in for the osmdroid map library's binding: a map view and its overlays keep what the app
// gives them; nothing is drawn.
using System.Collections;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Osmdroid
{
	public interface IResourceProxy
	{
	}

	public class DefaultResourceProxyImpl : Java.Lang.Object, IResourceProxy
	{
		public DefaultResourceProxyImpl(Context context) {}
	}
}

namespace Osmdroid.Api
{
	public interface IGeoPoint
	{
		double Latitude { get; }
		double Longitude { get; }
	}
}

namespace Osmdroid.Util
{
	public class GeoPoint : Java.Lang.Object, Osmdroid.Api.IGeoPoint
	{
		public GeoPoint(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; set; }

		public double Longitude { get; set; }
	}
}

namespace Osmdroid.Views
{
	public class Projection : Java.Lang.Object
	{
		public Point ToPixels(Osmdroid.Api.IGeoPoint geo, Point reuse)
		{
			Point p = reuse ?? new Point();
			p.X = (int)(geo.Longitude * 1000);
			p.Y = (int)(-geo.Latitude * 1000);
			return p;
		}
	}

	public class MapView : Android.Views.ViewGroup
	{
		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public Projection Projection { get; } = new Projection();
	}
}

namespace Osmdroid.Views.Overlay
{
	public abstract class Overlay : Java.Lang.Object
	{
		public virtual void Draw(Canvas c, Osmdroid.Views.MapView osmv, bool shadow)
		{
		}
	}

	public class SimpleLocationOverlay : Overlay
	{
		protected Osmdroid.Util.GeoPoint MLocation;
		protected Point PersonHotspot = new Point(24, 39);
		protected Paint MPaint = new Paint();

		public SimpleLocationOverlay(Context ctx, IResourceProxy pResourceProxy) {}

		public void SetLocation(Osmdroid.Util.GeoPoint location)
		{
			MLocation = location;
		}
	}

	public interface IOnItemGestureListener
	{
	}

	public class ItemizedOverlayWithFocus : Overlay
	{
		protected Paint MDescriptionPaint = new Paint();
		protected Paint MTitlePaint = new Paint();

		public IList Items { get; }

		public ItemizedOverlayWithFocus(IList items, Drawable marker, Drawable focusedMarker, int focusedBackgroundColor, IOnItemGestureListener listener, IResourceProxy proxy)
		{
			Items = items;
		}
	}
}
