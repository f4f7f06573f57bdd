// Stand-in for Android's android.content.Context.
using System;
using Android.Content.Res;
using Android.Util;

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		private Resources _resources;

		public virtual string PackageName {
			get { return Android.App.Host.PackageName; }
		}

		public virtual AssetManager Assets {
			get { return AssetManager.Instance; }
		}

		public virtual Resources Resources {
			get {
				if (_resources == null)
					_resources = new Resources(Assets, new DisplayMetrics(), new Configuration());
				return _resources;
			}
		}

		public virtual Java.IO.File FilesDir {
			get { return new Java.IO.File(Android.App.Host.FilesDir); }
		}

		public object GetSystemService(string name)
		{
			return Android.App.Host.SystemService(this, name);
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		/// <summary>
		/// Values come only from the attribute set here, with no theme or default style lookup as
		/// Android does.
		/// </summary>
		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs)
		{
			return new TypedArray(set, attrs);
		}
	}
}
