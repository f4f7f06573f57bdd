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

	/// <summary>A drawable that shows one of several drawables by the view's state.</summary>
	public class StateListDrawable : Drawable
	{
		public void AddState(int[] stateSet, Drawable drawable) {}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(string filepath)
		{
			Bitmap = BitmapFactory.DecodeFile(filepath);
		}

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
