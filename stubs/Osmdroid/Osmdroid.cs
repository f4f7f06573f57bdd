// Stand-in for the osmdroid map library's binding (Osmdroid, Osmdroid.Api, Osmdroid.Util,
// Osmdroid.Views, Osmdroid.Views.Overlay): a map view and its overlays keep what the app gives them
// (center, zoom, tile source, overlays with their items, path points and location); nothing is drawn
// and no tile is fetched. The map view prints that state on the device's screen, and the device's
// "tap ID N" on it is a tap on item N of its item overlays, handed to the overlay's gesture listener
// as osmdroid does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Osmdroid.TileProvider;
using Osmdroid.TileProvider.TileSource;

namespace Osmdroid
{
	public interface IResourceProxy
	{
	}

	public class DefaultResourceProxyImpl : Java.Lang.Object, IResourceProxy
	{
		public DefaultResourceProxyImpl(Context context) {}
	}

	/// <summary>The names of osmdroid's built-in resources (a Java enum): a tile source's display name.</summary>
	public sealed class ResourceProxyString : Java.Lang.Object
	{
		public static readonly ResourceProxyString Mapnik = new ResourceProxyString("mapnik");

		private readonly string name;

		private ResourceProxyString(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}
}

namespace Osmdroid.Api
{
	public interface IGeoPoint
	{
		double Latitude { get; }
		double Longitude { get; }
	}

	public interface IMapController
	{
		int SetZoom(int zoomLevel);

		void SetCenter(IGeoPoint point);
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

		public override string ToString()
		{
			return Latitude.ToString("0.00000", CultureInfo.InvariantCulture) + "," + Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
		}
	}
}

namespace Osmdroid.Views
{
	using Osmdroid.Api;
	using Osmdroid.Util;
	using Osmdroid.Views.Overlay;

	/// <summary>Geographic points to screen pixels, Web Mercator at the map's zoom, the map's center in the middle.</summary>
	public class Projection : Java.Lang.Object
	{
		private readonly MapView map;

		internal Projection(MapView map)
		{
			this.map = map;
		}

		private static double WorldX(double longitude, double size)
		{
			return (longitude + 180) / 360 * size;
		}

		private static double WorldY(double latitude, double size)
		{
			double lat = Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180;
			return (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * size;
		}

		public Point ToPixels(IGeoPoint geo, Point reuse)
		{
			Point p = reuse ?? new Point();
			double size = map.TileSizePixels * Math.Pow(2, map.ZoomLevel);
			IGeoPoint center = map.MapCenter;
			p.X = (int)Math.Round(WorldX(geo.Longitude, size) - WorldX(center.Longitude, size) + map.ScreenWidth / 2.0);
			p.Y = (int)Math.Round(WorldY(geo.Latitude, size) - WorldY(center.Latitude, size) + map.ScreenHeight / 2.0);
			return p;
		}
	}

	public class MapController : Java.Lang.Object, IMapController
	{
		private readonly MapView map;

		internal MapController(MapView map)
		{
			this.map = map;
		}

		public int SetZoom(int zoomLevel)
		{
			return map.SetZoom(zoomLevel);
		}

		public void SetCenter(IGeoPoint point)
		{
			map.MapCenter = new GeoPoint(point.Latitude, point.Longitude);
		}
	}

	public class MapView : Android.Views.ViewGroup
	{
		private readonly OverlayManager overlays = new OverlayManager();
		private int zoomLevel;

		public MapView(Context context, IAttributeSet attrs) : this(context, 256, new DefaultResourceProxyImpl(context), null)
		{
		}

		public MapView(Context context, int tileSizePixels, IResourceProxy resourceProxy, MapTileProviderBase tileProvider) : base(context)
		{
			TileSizePixels = tileSizePixels;
			TileProvider = tileProvider ?? new MapTileProviderBasic(context, TileSourceFactory.Mapnik);
			Projection = new Projection(this);
			Controller = new MapController(this);
			MapCenter = new GeoPoint(0, 0);
		}

		internal int TileSizePixels { get; private set; }

		public Projection Projection { get; private set; }

		public IMapController Controller { get; private set; }

		public MapTileProviderBase TileProvider { get; private set; }

		public IList<Overlay.Overlay> Overlays {
			get { return overlays; }
		}

		public OverlayManager OverlayManager {
			get { return overlays; }
		}

		internal int ZoomLevel {
			get { return zoomLevel; }
		}

		internal IGeoPoint MapCenter { get; set; }

		/// <summary>The zoom buttons: the device has none to press.</summary>
		public void SetBuiltInZoomControls(bool on)
		{
		}

		public void SetUseDataConnection(bool on)
		{
			TileProvider.SetUseDataConnection(on);
		}

		/// <summary>The tile provider takes the source; the zoom stays within the source's levels.</summary>
		public void SetTileSource(ITileSource tileSource)
		{
			TileProvider.TileSource = tileSource;
			SetZoom(zoomLevel);
		}

		internal int SetZoom(int level)
		{
			zoomLevel = Math.Max(TileProvider.MinimumZoomLevel, Math.Min(TileProvider.MaximumZoomLevel, level));
			return zoomLevel;
		}

		internal int ScreenWidth {
			get { return Width > 0 ? Width : (Context?.Resources?.DisplayMetrics?.WidthPixels ?? 1080); }
		}

		internal int ScreenHeight {
			get { return Height > 0 ? Height : (Context?.Resources?.DisplayMetrics?.HeightPixels ?? 1920); }
		}

		/// <summary>The items of the item overlays, in overlay order: "tap ID N" taps item N.</summary>
		private IEnumerable<Tuple<ItemizedIconOverlay, int>> Items()
		{
			foreach (Overlay.Overlay overlay in overlays.ToList())
			{
				var items = overlay as ItemizedIconOverlay;
				if (items == null)
					continue;
				for (int i = 0; i < items.Size(); i++)
					yield return Tuple.Create(items, i);
			}
		}

		public override string DescribeForScreen()
		{
			var text = new StringBuilder();
			text.Append("osm map: center ").Append(MapCenter).Append(" zoom ").Append(zoomLevel);
			text.Append(", tiles ").Append(TileProvider.DescribeSource());
			foreach (Overlay.Overlay overlay in overlays.ToList())
			{
				if (!(overlay is ItemizedIconOverlay))
					overlay.Describe(text);
			}
			int n = 0;
			foreach (Tuple<ItemizedIconOverlay, int> item in Items())
			{
				text.Append("\nitem ").Append(n++).Append(' ');
				item.Item1.DescribeItem(item.Item2, text);
			}
			return text.ToString();
		}

		/// <summary>"tap ID N": a single tap on item N, for its overlay's gesture listener.</summary>
		public override bool PerformItemTap(int index)
		{
			Tuple<ItemizedIconOverlay, int> item = Items().Skip(index).FirstOrDefault();
			if (index < 0 || item == null)
				return false;
			item.Item1.SingleTapUp(item.Item2, this);
			return true;
		}
	}
}

namespace Osmdroid.Views.Overlay
{
	using Osmdroid.Util;

	public abstract class Overlay : Java.Lang.Object
	{
		public virtual void Draw(Canvas c, Osmdroid.Views.MapView osmv, bool shadow)
		{
		}

		/// <summary>What the overlay adds to the map's lines on the screen.</summary>
		internal virtual void Describe(StringBuilder text)
		{
		}
	}

	/// <summary>The map view's overlays, bottom first.</summary>
	public class OverlayManager : Collection<Overlay>
	{
		public void Add(int index, Overlay overlay)
		{
			Insert(index, overlay);
		}
	}

	/// <summary>The tiles of a tile provider drawn over the map.</summary>
	public class TilesOverlay : Overlay
	{
		private readonly MapTileProviderBase tileProvider;

		public TilesOverlay(MapTileProviderBase tileProvider, Context context)
		{
			this.tileProvider = tileProvider;
		}

		internal override void Describe(StringBuilder text)
		{
			text.Append("\ntiles overlay: ").Append(tileProvider.DescribeSource());
		}
	}

	public class SimpleLocationOverlay : Overlay
	{
		protected GeoPoint MLocation;
		protected Point PersonHotspot = new Point(24, 39);
		protected Paint MPaint = new Paint();

		public SimpleLocationOverlay(Context ctx, IResourceProxy pResourceProxy) {}

		public void SetLocation(GeoPoint location)
		{
			MLocation = location;
		}

		internal override void Describe(StringBuilder text)
		{
			text.Append("\nmy location ").Append(MLocation != null ? MLocation.ToString() : "unknown");
		}
	}

	/// <summary>A line through points (a walk's track).</summary>
	public class PathOverlay : Overlay
	{
		private readonly List<GeoPoint> points = new List<GeoPoint>();
		private readonly Color color;

		public PathOverlay(Color color, Context ctx)
		{
			this.color = color;
			Paint = new Paint();
		}

		public Paint Paint { get; private set; }

		public void AddPoint(GeoPoint point)
		{
			points.Add(point);
		}

		public void ClearPath()
		{
			points.Clear();
		}

		internal override void Describe(StringBuilder text)
		{
			text.Append("\npath ").Append(points.Count).Append(" points");
			if (points.Count > 0)
				text.Append(" from ").Append(points[0]).Append(" to ").Append(points[points.Count - 1]);
			text.Append(", color ").Append(color);
		}
	}

	public class OverlayItem : Java.Lang.Object
	{
		public OverlayItem(string title, string snippet, GeoPoint point) : this(null, title, snippet, point)
		{
		}

		public OverlayItem(string uid, string title, string snippet, GeoPoint point)
		{
			Uid = uid;
			Title = title;
			Snippet = snippet;
			Point = point;
		}

		public string Uid { get; private set; }

		internal string Title { get; private set; }

		internal string Snippet { get; private set; }

		internal GeoPoint Point { get; private set; }
	}

	public abstract class ItemizedOverlay : Overlay
	{
	}

	/// <summary>Items shown with an icon; a tap on one goes to the gesture listener.</summary>
	public class ItemizedIconOverlay : ItemizedOverlay
	{
		public interface IOnItemGestureListener : IJavaObject
		{
			bool OnItemSingleTapUp(int index, Java.Lang.Object item);

			bool OnItemLongPress(int index, Java.Lang.Object item);
		}

		private readonly IList items;
		private readonly IOnItemGestureListener listener;

		public ItemizedIconOverlay(IList pList, Drawable pDefaultMarker, IOnItemGestureListener pOnItemGestureListener, IResourceProxy pResourceProxy)
		{
			items = pList ?? new List<OverlayItem>();
			listener = pOnItemGestureListener;
		}

		internal int Size()
		{
			return items.Count;
		}

		public void RemoveAllItems()
		{
			items.Clear();
		}

		internal OverlayItem ItemAt(int index)
		{
			return (OverlayItem)items[index];
		}

		internal virtual bool SingleTapUp(int index, Osmdroid.Views.MapView mapView)
		{
			return listener != null && listener.OnItemSingleTapUp(index, ItemAt(index));
		}

		internal virtual void DescribeItem(int index, StringBuilder text)
		{
			OverlayItem item = ItemAt(index);
			if (item.Uid != null)
				text.Append("[uid ").Append(item.Uid).Append("] ");
			text.Append('"').Append(item.Title).Append("\" ").Append(item.Point);
			if (!string.IsNullOrEmpty(item.Snippet))
				text.Append(" - ").Append(item.Snippet);
		}
	}

	/// <summary>Item overlay whose focused item shows its title and description; a tap focuses the item.</summary>
	public class ItemizedOverlayWithFocus : ItemizedIconOverlay
	{
		protected Paint MDescriptionPaint = new Paint();
		protected Paint MTitlePaint = new Paint();
		private int focusedItem = -1;

		public ItemizedOverlayWithFocus(IList aList, Drawable pMarker, Drawable pMarkerFocused, int pFocusedBackgroundColor, IOnItemGestureListener aOnItemTapListener, IResourceProxy pResourceProxy)
			: base(aList, pMarker, aOnItemTapListener, pResourceProxy)
		{
		}

		public void SetFocusedItem(int index)
		{
			focusedItem = index;
		}

		internal override bool SingleTapUp(int index, Osmdroid.Views.MapView mapView)
		{
			focusedItem = index;
			return base.SingleTapUp(index, mapView);
		}

		internal override void DescribeItem(int index, StringBuilder text)
		{
			base.DescribeItem(index, text);
			if (index == focusedItem)
				text.Append(" (focused)");
		}
	}
}
