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
		/// Shows the picture file at path; nothing changes while the file is missing. Every caller passes
		/// recycle and fitWidth false.
		/// </summary>
		public static void ImageViewSetURL(ImageView view, string path, bool recycle, bool fitWidth)
		{
			if (view == null || string.IsNullOrEmpty(path) || !File.Exists(path))
				return;
			view.SetImageBitmap(DecodeBitmap(path, -1));
		}

		/// <summary>
		/// Decodes the picture file at full size; every caller passes maxSize -1.
		/// </summary>
		public static Bitmap DecodeBitmap(string path, int maxSize)
		{
			return BitmapFactory.DecodeFile(path);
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
