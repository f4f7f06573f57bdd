/*
 * Image button that can act as a two-state checkable toggle, taking its images and mode from
 * custom XML attributes. The XML constructors first set a red edit-style background, then load the
 * url_off image from the BUTTON folder, read url_on and the twostate flag, and attach a click
 * handler that calls Toggle. Toggle flips Checked, and the Checked setter swaps between the url_on
 * and url_off images. When twostate is false, Checked always reads false and writes to it are
 * ignored. The context-only constructor does none of this, leaving a plain button with twoState
 * false.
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


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Java.IO;
using Java.Util;
using Java.Lang;

namespace telverio
{
	class widgetImageButtonCustomisable : ImageButton, ICheckable
	{
		/// <summary>
		/// Set only from the twostate attribute; it gates Toggle, the Checked getter and setter,
		/// and the click handler.
		/// </summary>
		bool twoState = false;
		/// <summary>
		/// Backing value for Checked, read only while twoState is true.
		/// </summary>
		bool state = false;
		string url_on = string.Empty;
		string url_off = string.Empty;
		public widgetImageButtonCustomisable(Context context): base(context)
		{
		}
		public widgetImageButtonCustomisable(Context context, IAttributeSet attrs): base(context, attrs)
		{
			this.SetBackgroundResource(Resource.Drawable.edit_text_rouge_edition);
			TypedArray utilitaryTypedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.widgetImageButtonParam);
			if (utilitaryTypedArray != null)
			{
				url_off = utilitaryTypedArray.GetString(Resource.Styleable.widgetImageButtonParam_url_off);
				Android.Util.Log.Debug(Application.LOGCAT,"widgetImageButtonCustomisable url: "+url_off);
				// With no url_off attribute the red background stays and no image is loaded; an
				// exception thrown before SetBackgroundColor runs also leaves it, since the catch
				// ignores the exception.
				if(url_off!=null)
				{
					try
					{
						Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BUTTON),url_off));
						// A transparent background clears the red one.
						this.SetBackgroundColor(Color.Transparent);
						UITools.ImageViewSetURL(this, uri1.Path, false, false);
					}
					catch(System.Exception exception)
					{

					}
				}

				url_on = utilitaryTypedArray.GetString(Resource.Styleable.widgetImageButtonParam_url_on);
				twoState = utilitaryTypedArray.GetBoolean(Resource.Styleable.widgetImageButtonParam_twostate,false);
			}
			utilitaryTypedArray.Recycle();
			// A click toggles only in two-state mode; for a one-state button this handler does
			// nothing.
			Click+= (object sender, EventArgs e) =>
				{
					if (twoState)
					{
						Toggle();
					}
				};
		}
		public widgetImageButtonCustomisable(Context context, IAttributeSet attrs, int defStyle): base(context, attrs, defStyle)
		{
			this.SetBackgroundResource(Resource.Drawable.edit_text_rouge_edition);
			TypedArray utilitaryTypedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.widgetImageButtonParam);
			if (utilitaryTypedArray != null)
			{
				url_off = utilitaryTypedArray.GetString(Resource.Styleable.widgetImageButtonParam_url_off);
				if(url_off!=null)
				{
					try
					{
						Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BUTTON),url_off));
						this.SetBackgroundColor(Color.Transparent);
						UITools.ImageViewSetURL(this, uri1.Path, false, false);
					}
					catch(System.Exception exception)
					{

					}
				}
				url_on = utilitaryTypedArray.GetString(Resource.Styleable.widgetImageButtonParam_url_on);
				twoState = utilitaryTypedArray.GetBoolean(Resource.Styleable.widgetImageButtonParam_twostate,false);
				utilitaryTypedArray.Recycle();
			}
			Click+= (object sender, EventArgs e) =>
				{
					if (twoState)
					{
						Toggle();
					}
				};
		}
		public void Toggle()
		{
			if (twoState)
			{
				Checked = !Checked;
			}
			else
			{
				Checked = false;
			}
		}
		public bool Checked
		{
			get
			{
				if (twoState)
				{
					return state;
				}
				else
				{
					return false;
				}
			}
			set
			{
				if (twoState)
				{
					state = value;
					// Example: with twostate true and state false, a click sets state true and
					// shows url_on, and the next click sets it false and shows url_off. An empty
					// or missing url_on makes the on state show the url_off image too.
					if (state && url_on != null && url_on.Length>0)
					{
						try
						{
							Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BUTTON),url_on));
							this.SetBackgroundColor(Color.Transparent);
							UITools.ImageViewSetURL(this, uri1.Path, false, false);
						}
						catch(System.Exception exception)
						{

						}
					}
					else
					{
						try
						{
							Android.Net.Uri uri1 = Android.Net.Uri.Parse(System.IO.Path.Combine(ResourceManager.GetFolder(ResourceManager.DIRECTORY.BUTTON),url_off));
							this.SetBackgroundColor(Color.Transparent);
							UITools.ImageViewSetURL(this, uri1.Path, false, false);
						}
						catch(System.Exception exception)
						{

						}
					}
				}
			}
		}
	}

}
