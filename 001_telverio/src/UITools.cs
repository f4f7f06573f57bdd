using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace telverio
{
	public static class UITools
	{
		/// <summary>
		/// Sets the typeface on the view and, for a group, on every view inside it.
		/// </summary>
		public static void ChangeFont(Context context, View view, Typeface font)
		{
			if (view == null || font == null)
				return;
			if (view is TextView)
			{
				((TextView)view).Typeface = font;
			}
			else if (view is ViewGroup)
			{
				ViewGroup group = (ViewGroup)view;
				for (int i = 0; i < group.ChildCount; i++)
				{
					ChangeFont(context, group.GetChildAt(i), font);
				}
			}
		}

		/// <summary>
		/// Recycles the bitmaps of the view's image views and of the views inside it.
		/// </summary>
		public static void RecyclesBitmaps(View view)
		{
			if (view == null)
				return;
			if (view is ImageView)
			{
				BitmapDrawable drawable = ((ImageView)view).Drawable as BitmapDrawable;
				if (drawable != null && drawable.Bitmap != null)
				{
					drawable.Bitmap.Recycle();
				}
			}
			else if (view is ViewGroup)
			{
				ViewGroup group = (ViewGroup)view;
				for (int i = 0; i < group.ChildCount; i++)
				{
					RecyclesBitmaps(group.GetChildAt(i));
				}
			}
		}

		/// <summary>
		/// Shows the picture file at path; nothing changes while the file is missing. recycle frees
		/// the previous picture, fitWidth scales the picture down to the view's width.
		/// </summary>
		public static void ImageViewSetURL(ImageView view, string path, bool recycle, bool fitWidth)
		{
			if (view == null || string.IsNullOrEmpty(path) || !File.Exists(path))
				return;
			if (recycle)
			{
				RecyclesBitmaps(view);
			}
			view.SetImageBitmap(DecodeBitmap(path, fitWidth ? view.Width : -1));
		}

		/// <summary>
		/// Decodes the picture file, halving it until its larger side fits maxSize (-1: full size).
		/// </summary>
		public static Bitmap DecodeBitmap(string path, int maxSize)
		{
			BitmapFactory.Options options = new BitmapFactory.Options();
			if (maxSize > 0)
			{
				options.InJustDecodeBounds = true;
				BitmapFactory.DecodeFile(path, options);
				int sample = 1;
				while (System.Math.Max(options.OutWidth, options.OutHeight) / sample > maxSize)
				{
					sample *= 2;
				}
				options.InJustDecodeBounds = false;
				options.InSampleSize = sample;
			}
			return BitmapFactory.DecodeFile(path, options);
		}

		/// <summary>
		/// Sets the background of the view to the picture fileName of the BUTTON folder.
		/// </summary>
		public static void SetImage(View view, string fileName)
		{
			if (view == null)
				return;
			string path = Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BUTTON), fileName);
			if (File.Exists(path))
			{
				view.Background = new BitmapDrawable(view.Resources, DecodeBitmap(path, -1));
			}
		}
	}
}
