/*
 * Image view whose icon file name comes from the custom url attribute in layout XML, read through
 * the widgetIconParam styleable and joined to the ICON folder. Only the two XML constructors read
 * attributes, so a view built from code alone stays empty.
 */
using System;
using System.Text;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;


using Java.Lang;
using Java.Util;
using Java.IO;

namespace telverio
{
	public class widgetIconParam : ImageView
	{
		public int identifiantIcon;
		public widgetIconParam(Context context) : base(context)
		{
		}	

		public widgetIconParam(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			TypedArray utilitaryTypedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.widgetIconParam);
			if (utilitaryTypedArray != null)
			{
				string url = utilitaryTypedArray.GetString(Resource.Styleable.widgetIconParam_url);
				// Without a url attribute GetString returns null and the view gets no image, but
				// the typed array is still recycled.
				if(url!=null)
				{
					Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON),url));
					UITools.ImageViewSetURL(this, uri1.Path, false, false);
				}
				// Recycle returns the typed array to the system for reuse, so it must come after
				// the last read from it.
				utilitaryTypedArray.Recycle();
			}
		}	

		public widgetIconParam(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			TypedArray utilitaryTypedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.widgetIconParam);
			if (utilitaryTypedArray != null)
			{
				string url = utilitaryTypedArray.GetString(Resource.Styleable.widgetIconParam_url);
				if(url!=null)
				{
					Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.ICON),url));
					UITools.ImageViewSetURL(this, uri1.Path, false, false);
				}
				utilitaryTypedArray.Recycle();
			}
		}
	}

}
