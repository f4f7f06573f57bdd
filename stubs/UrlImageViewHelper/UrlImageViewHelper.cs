// Stand-in for the UrlImageViewHelper library (namespace UrlImageViewHelper): sets an ImageView's
// picture from a URL. The picture is fetched over HTTP (HttpClient, which honours the http_proxy
// setting), kept in a cache folder under the device's data folder and set on the view; the default
// image shows while it loads, when the URL is empty and when the fetch or the decoding fails.
// A view that was given another URL in the meantime keeps the later one.
// The app calls it as UrlImageViewHelper.ExtensionMethods.SetUrlDrawable(view, url, id) and as
// view.SetUrlDrawable(url, id) from files that import Android.Widget but not UrlImageViewHelper, so
// the extension form is declared once, in Android.Widget (no ambiguity where both are imported).
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;

namespace UrlImageViewHelper
{
	public static class ExtensionMethods
	{
		private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

		// The URL each view waits for (touched on the UI thread only).
		private static readonly ConditionalWeakTable<ImageView, string> pending = new ConditionalWeakTable<ImageView, string>();

		public static void SetUrlDrawable(ImageView imageView, string url, int defaultResource)
		{
			if (imageView == null)
				return;
			pending.Remove(imageView);
			if (string.IsNullOrEmpty(url))
			{
				imageView.SetImageResource(defaultResource);
				return;
			}

			string file = CacheFile(url);
			if (File.Exists(file))
			{
				Bitmap cached = BitmapFactory.DecodeFile(file);
				if (cached != null)
				{
					imageView.SetImageBitmap(cached);
					return;
				}
				File.Delete(file);
			}

			imageView.SetImageResource(defaultResource);
			pending.AddOrUpdate(imageView, url);
			Download(url, file).ContinueWith(t => new Handler(Looper.MainLooper).Post(() => {
				string wanted;
				if (!pending.TryGetValue(imageView, out wanted) || wanted != url)
					return;
				pending.Remove(imageView);
				Bitmap bitmap = t.Result != null ? BitmapFactory.DecodeByteArray(t.Result, 0, t.Result.Length, null) : null;
				if (bitmap != null)
					imageView.SetImageBitmap(bitmap);
			}), TaskScheduler.Default);
		}

		/// <summary>The cache file of a URL: cache/UrlImageViewHelper/SHA-1 of the URL.</summary>
		private static string CacheFile(string url)
		{
			string folder = System.IO.Path.Combine(Host.DataDir, "data", Host.PackageName, "cache", "UrlImageViewHelper");
			Directory.CreateDirectory(folder);
			return System.IO.Path.Combine(folder, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant());
		}

		/// <summary>The picture's bytes, also written to the cache file; null when the fetch fails.</summary>
		private static async Task<byte[]> Download(string url, string file)
		{
			try
			{
				byte[] data = await client.GetByteArrayAsync(url).ConfigureAwait(false);
				File.WriteAllBytes(file, data);
				return data;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}

namespace Android.Widget
{
	public static class UrlImageViewHelperExtensions
	{
		public static void SetUrlDrawable(this ImageView imageView, string url, int defaultResource)
		{
			global::UrlImageViewHelper.ExtensionMethods.SetUrlDrawable(imageView, url, defaultResource);
		}
	}
}
