// Stand-in for Android's android.widget views: they keep their text, picture and checked state.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface ICheckable
	{
		bool Checked { get; set; }
		void Toggle();
	}

	public class TextView : View
	{
		public TextView(Context context) : base(context) {}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}

		string text = string.Empty;

		/// <summary>Never null, as on Android: an empty view gives "".</summary>
		public virtual string Text {
			get { return text; }
			set { text = value ?? string.Empty; }
		}

		public Typeface Typeface { get; set; }

		public Android.Text.ISpanned TextFormatted {
			// Always null here, unlike Android, which returns the shown text.
			get { return null; }
			set { Text = value == null ? null : value.ToString(); }
		}

		/// <summary>
		/// The color is dropped here; Android applies it to the text.
		/// </summary>
		public void SetTextColor(Color color)
		{
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) {}

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}

		public Drawable Drawable { get; private set; }

		public void SetImageDrawable(Drawable drawable)
		{
			Drawable = drawable;
		}

		public void SetImageBitmap(Bitmap bm)
		{
			Drawable = bm == null ? null : new BitmapDrawable(bm);
		}

		/// <summary>A drawable resource: the app ships no picture files, so it is a blank bitmap.</summary>
		public void SetImageResource(int resId)
		{
			SetImageBitmap(BitmapFactory.DecodeResource(Resources, resId));
		}

		public void SetScaleType(ScaleType scaleType)
		{
		}

		public enum ScaleType { Center, CenterCrop, CenterInside, FitCenter, FitEnd, FitStart, FitXy, Matrix }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) {}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public ImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) {}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) {}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}
	}
}
