// Stand-in for the osmdroid binding's tile providers (Osmdroid.TileProvider, .TileSource, .Modules,
// .Util): tile sources, providers and their modules keep their settings; an archive file opens the
// .zip of offline tiles and counts its tiles. No tile is fetched, read or drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content;
using Osmdroid.TileProvider.Modules;
using Osmdroid.TileProvider.TileSource;

namespace Osmdroid.TileProvider
{
	public interface IRegisterReceiver
	{
	}

	public abstract class MapTileProviderBase : Java.Lang.Object
	{
		protected MapTileProviderBase(ITileSource tileSource)
		{
			TileSource = tileSource;
		}

		/// <summary>
		/// Setting this only swaps the provider's own source. osmdroid also hands the new source on
		/// to its modules, but here the modules keep the source they were built with.
		/// </summary>
		public ITileSource TileSource { get; set; }

		internal bool UseDataConnection { get; private set; } = true;

		public virtual int MinimumZoomLevel {
			get { return TileSource.MinimumZoomLevel; }
		}

		public virtual int MaximumZoomLevel {
			get { return TileSource.MaximumZoomLevel; }
		}

		public virtual void SetUseDataConnection(bool mode)
		{
			UseDataConnection = mode;
		}

		/// <summary>No tile is kept in memory.</summary>
		public void ClearTileCache()
		{
		}

		internal string DescribeSource()
		{
			var source = TileSource as BitmapTileSourceBase;
			string text = source != null ? source.Describe() : TileSource?.ToString();
			return text + (UseDataConnection ? "" : ", no data connection");
		}
	}

	/// <summary>A provider asking its modules in turn; its zoom levels span theirs.</summary>
	public class MapTileProviderArray : MapTileProviderBase
	{
		private readonly List<MapTileModuleProviderBase> modules;

		public MapTileProviderArray(ITileSource pTileSource, IRegisterReceiver aRegisterReceiver, MapTileModuleProviderBase[] pTileProviderArray)
			: base(pTileSource)
		{
			modules = new List<MapTileModuleProviderBase>(pTileProviderArray ?? new MapTileModuleProviderBase[0]);
		}

		public override int MinimumZoomLevel {
			get { return modules.Count == 0 ? base.MinimumZoomLevel : modules.Min(m => m.MinimumZoomLevel); }
		}

		public override int MaximumZoomLevel {
			get { return modules.Count == 0 ? base.MaximumZoomLevel : modules.Max(m => m.MaximumZoomLevel); }
		}

		public override void SetUseDataConnection(bool mode)
		{
			base.SetUseDataConnection(mode);
			foreach (MapTileModuleProviderBase module in modules)
				module.UseDataConnection = mode;
		}
	}

	/// <summary>osmdroid's usual provider: the tile source's tiles, downloaded.</summary>
	public class MapTileProviderBasic : MapTileProviderArray
	{
		/// <summary>
		/// Unlike osmdroid, whose basic provider builds filesystem, archive and download modules,
		/// this stub gives it none. Its zoom range therefore falls back to the tile source's, which
		/// is 0-18 for Mapnik.
		/// </summary>
		public MapTileProviderBasic(Context pContext, ITileSource pTileSource)
			: base(pTileSource, new Osmdroid.TileProvider.Util.SimpleRegisterReceiver(pContext), new MapTileModuleProviderBase[0])
		{
		}
	}
}

namespace Osmdroid.TileProvider.Util
{
	public class SimpleRegisterReceiver : Java.Lang.Object, IRegisterReceiver
	{
		public SimpleRegisterReceiver(Context pContext) {}
	}
}

namespace Osmdroid.TileProvider.TileSource
{
	public interface ITileSource
	{
		string Name();

		int MinimumZoomLevel { get; }

		int MaximumZoomLevel { get; }

		int TileSizePixels { get; }
	}

	public abstract class BitmapTileSourceBase : Java.Lang.Object, ITileSource
	{
		private readonly string name;

		/// <summary>The offline archives that an archive provider was given for this source.</summary>
		internal readonly List<IArchiveFile> Archives = new List<IArchiveFile>();

		/// <summary>
		/// The resource id and the image file ending are dropped here. osmdroid keeps them for the
		/// source's localized name and for its tiles' file names.
		/// </summary>
		protected BitmapTileSourceBase(string aName, ResourceProxyString aResourceId, int aZoomMinLevel, int aZoomMaxLevel, int aTileSizePixels, string aImageFilenameEnding)
		{
			name = aName;
			MinimumZoomLevel = aZoomMinLevel;
			MaximumZoomLevel = aZoomMaxLevel;
			TileSizePixels = aTileSizePixels;
		}

		public string Name()
		{
			return name;
		}

		public int MinimumZoomLevel { get; private set; }

		public int MaximumZoomLevel { get; private set; }

		public int TileSizePixels { get; private set; }

		internal virtual string Describe()
		{
			string text = name + " (zoom " + MinimumZoomLevel + "-" + MaximumZoomLevel + ")";
			foreach (IArchiveFile archive in Archives)
				text += ", offline archive " + archive;
			return text;
		}
	}

	public abstract class OnlineTileSourceBase : BitmapTileSourceBase
	{
		private readonly string[] baseUrls;

		protected OnlineTileSourceBase(string aName, ResourceProxyString aResourceId, int aZoomMinLevel, int aZoomMaxLevel, int aTileSizePixels, string aImageFilenameEnding, string[] aBaseUrl)
			: base(aName, aResourceId, aZoomMinLevel, aZoomMaxLevel, aTileSizePixels, aImageFilenameEnding)
		{
			baseUrls = aBaseUrl ?? new string[0];
		}

		internal override string Describe()
		{
			return base.Describe() + (baseUrls.Length > 0 ? ", online from " + string.Join(" ", baseUrls) : "");
		}
	}

	public class XYTileSource : OnlineTileSourceBase
	{
		public XYTileSource(string aName, ResourceProxyString aResourceId, int aZoomMinLevel, int aZoomMaxLevel, int aTileSizePixels, string aImageFilenameEnding, string[] aBaseUrl)
			: base(aName, aResourceId, aZoomMinLevel, aZoomMaxLevel, aTileSizePixels, aImageFilenameEnding, aBaseUrl)
		{
		}
	}

	public static class TileSourceFactory
	{
		public static readonly OnlineTileSourceBase Mapnik = new XYTileSource("Mapnik", ResourceProxyString.Mapnik, 0, 18, 256, ".png",
			new string[] { "http://a.tile.openstreetmap.org/", "http://b.tile.openstreetmap.org/", "http://c.tile.openstreetmap.org/" });
	}
}

namespace Osmdroid.TileProvider.Modules
{
	public interface IArchiveFile
	{
	}

	/// <summary>A .zip of tiles (entries SOURCE/Z/X/Y.png): its path and how many tiles it holds.</summary>
	internal sealed class ZipFileArchive : Java.Lang.Object, IArchiveFile
	{
		private readonly string path;
		private readonly int tiles;

		internal ZipFileArchive(string path, int tiles)
		{
			this.path = path;
			this.tiles = tiles;
		}

		public override string ToString()
		{
			return path + " (" + tiles + " tiles)";
		}
	}

	public static class ArchiveFileFactory
	{
		/// <summary>The archive of a .zip file; null, as in osmdroid, when the file is not a readable .zip.</summary>
		public static IArchiveFile GetArchiveFile(Java.IO.File pFile)
		{
			string path = pFile.AbsolutePath;
			if (!path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
				return null;
			try
			{
				using (ZipArchive zip = ZipFile.OpenRead(path))
				{
					// Only entries with a file name are counted, since folders have an empty Name.
					// osmdroid's archive keeps the zip open to read tiles, while here the zip is
					// closed as soon as it is counted.
					int tiles = zip.Entries.Count(e => e.Name.Length > 0);
					return new ZipFileArchive(path, tiles);
				}
			}
			catch (IOException)
			{
				return null;
			}
			catch (InvalidDataException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
		}
	}

	public abstract class MapTileModuleProviderBase : Java.Lang.Object
	{
		private readonly ITileSource tileSource;

		protected MapTileModuleProviderBase(ITileSource tileSource)
		{
			this.tileSource = tileSource;
		}

		public virtual int MinimumZoomLevel {
			get { return tileSource != null ? tileSource.MinimumZoomLevel : 0; }
		}

		public virtual int MaximumZoomLevel {
			get { return tileSource != null ? tileSource.MaximumZoomLevel : 22; }
		}

		internal bool UseDataConnection { get; set; } = true;
	}

	public abstract class MapTileFileStorageProviderBase : MapTileModuleProviderBase
	{
		protected MapTileFileStorageProviderBase(IRegisterReceiver pRegisterReceiver, ITileSource tileSource) : base(tileSource)
		{
		}
	}

	/// <summary>Tiles read from offline archives: the tile source is told which archives hold its tiles.</summary>
	public class MapTileFileArchiveProvider : MapTileFileStorageProviderBase
	{
		public MapTileFileArchiveProvider(IRegisterReceiver pRegisterReceiver, ITileSource pTileSource, IArchiveFile[] pArchives)
			: base(pRegisterReceiver, pTileSource)
		{
			var source = pTileSource as BitmapTileSourceBase;
			if (source != null && pArchives != null)
				source.Archives.AddRange(pArchives.Where(a => a != null && !source.Archives.Contains(a)));
		}
	}

	/// <summary>Tiles downloaded from the tile source's servers.</summary>
	public class MapTileDownloader : MapTileModuleProviderBase
	{
		public MapTileDownloader(ITileSource pTileSource) : base(pTileSource)
		{
		}
	}
}
