/*
 * Image view whose picture is chosen at run time by SetNote, which maps a number to an icon file
 * in the ICON folder; the constructors load nothing.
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


using Java.IO;
using Java.Lang;
using Java.Util;

namespace telverio
{
	public class widgetIconNote : ImageView
	{
		public widgetIconNote(Context context) : base(context)
		{
		}	

		public widgetIconNote(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}	

		public widgetIconNote(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public void SetNote(int note)
		{
			// For note 4 the file is note_4.png in the ICON folder; any int is used as it is.
			Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON),string.Format("note_{0}.png",note.ToString())));
			UITools.ImageViewSetURL(this, uri1.Path, false, false);
		}
	}

}
