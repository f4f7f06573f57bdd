// Stand-in for Android's android.graphics.drawable.
namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
	}

	public class ColorDrawable : Drawable
	{
		public Color Color { get; }

		public ColorDrawable(Color color)
		{
			Color = color;
		}
	}

	public class BitmapDrawable : Drawable
	{
		public Bitmap Bitmap { get; }

		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}
	}
}
