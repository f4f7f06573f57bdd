/*
 * Image view that shows nothing until SetLevel is called, then loads the icon file for that level
 * from the ICON folder.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;


using Java.Util;
using Java.IO;
using Java.Lang;

namespace telverio
{
	public class widgetIconDifficulty : ImageView
	{
		public widgetIconDifficulty(Context context) : base(context)
		{
		}	

		public widgetIconDifficulty(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}	

		public widgetIconDifficulty(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public void SetLevel(int levelValue)
		{
			// The number goes straight into the file name, so SetLevel(3) looks for level_3.png;
			// no range check is made, so -1 gives level_-1.png.
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON), string.Format("level_{0}.png", levelValue.ToString())));
			UITools.ImageViewSetURL(this, uri1.Path, false, false);
		}
	}

}
