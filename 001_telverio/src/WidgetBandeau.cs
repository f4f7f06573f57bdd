/*
 * Three view types fill themselves from image files in the folder that ResourceManager returns for
 * BACKGROUND, each file named by a string resource. Every constructor overload repeats the same
 * steps: it builds the path, passes it through Android.Net.Uri.Parse, takes its Path and hands
 * that to UITools. widgetBandeauApplication shows the ic_wallpaper file and logs any failure to
 * the console. widgetBandeauItem shows the ic_default_background file with no catch, so a failure
 * escapes the constructor. widgetBandeauLayout decodes that same default file into a bitmap and
 * uses it as its own background rather than as content.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;


namespace telverio
{
	/// <summary>
	/// Image view that shows the wallpaper file; each of the three constructor overloads, used for
	/// views built in code or inflated from XML, loads the image itself.
	/// </summary>
	class widgetBandeauApplication : ImageView
	{
		public widgetBandeauApplication(Context context) : base(context)
		{
			Console.WriteLine("#####widgetBandeauApplication(Context context) : base (context)");
			try
			{

				// Resources.GetString yields the file name, which Path.Combine joins to the
				// BACKGROUND folder; Parse followed by .Path gives back the path part that UITools
				// receives.
				Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_wallpaper)));
				UITools.ImageViewSetURL(this, uri1.Path, false, false);
			}
			catch (Exception ex)
			{
				// A failed lookup or load is only written to the console, so the view is still
				// built, just without an image.
				Console.WriteLine(ex);
			}
		}
		public widgetBandeauApplication(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Console.WriteLine("#####widgetBandeauApplication(Context context, IAttributeSet attrs) : base (context)");
			try
			{

				Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_wallpaper)));
				UITools.ImageViewSetURL(this, uri1.Path, false, false);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}
		public widgetBandeauApplication(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Console.WriteLine("#####widgetBandeauApplication(Context context, IAttributeSet attrs, int defStyle) : base (context)");
			try
			{

				Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_wallpaper)));
				UITools.ImageViewSetURL(this, uri1.Path, false, false);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}
	}

	/// <summary>
	/// Unlike widgetBandeauApplication, these constructors have no try block, so an exception from
	/// the resource lookup or the load stops construction of the view.
	/// </summary>
	class widgetBandeauItem : ImageView
	{
		public widgetBandeauItem(Context context) : base(context)
		{
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_default_background)));
			UITools.ImageViewSetURL(this, uri1.Path, false, false);
		}
		public widgetBandeauItem(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_default_background)));
			UITools.ImageViewSetURL(this, uri1.Path, false, false);
		}
		public widgetBandeauItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_default_background)));
			UITools.ImageViewSetURL(this, uri1.Path, false, false);
		}
	}

	/// <summary>
	/// Linear layout whose background, not its content, is the default background image.
	/// </summary>
	class widgetBandeauLayout : LinearLayout
	{
		public widgetBandeauLayout(Context context): base(context)
		{
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_default_background)));
			Bitmap utilitaryBitmap = UITools.DecodeBitmap(uri1.Path, -1);
			// When decoding gives null, the layout keeps the background it was created with and no
			// error is raised here.
			if (utilitaryBitmap != null)
			{
				this.SetBackgroundDrawable(new BitmapDrawable(utilitaryBitmap));
			}
		}
		public widgetBandeauLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_default_background)));
			Bitmap utilitaryBitmap = UITools.DecodeBitmap(uri1.Path, -1);
			if (utilitaryBitmap != null)
			{
				this.SetBackgroundDrawable(new BitmapDrawable(utilitaryBitmap));
			}
		}
		public widgetBandeauLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BACKGROUND),Resources.GetString(Resource.String.ic_default_background)));
			Bitmap utilitaryBitmap = UITools.DecodeBitmap(uri1.Path, -1);
			if (utilitaryBitmap != null)
			{
				this.SetBackgroundDrawable(new BitmapDrawable(utilitaryBitmap));
			}
		}
	}
}
