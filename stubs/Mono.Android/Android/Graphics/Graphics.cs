// Stand-in for Android's android.graphics. A Bitmap keeps the picture's bytes and its size (read
// from the PNG or JPEG header); nothing is drawn or re-encoded.
using System;
using System.IO;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat { Jpeg, Png }

		internal byte[] Data;

		internal Bitmap(byte[] data, int width, int height)
		{
			Data = data;
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public void Recycle()
		{
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			// Format and quality are ignored and the bytes that were read are written as they are,
			// whereas Android re-encodes the bitmap.
			stream.Write(Data ?? new byte[0], 0, Data == null ? 0 : Data.Length);
			return true;
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			// Only the reported size changes and the bytes stay those of src, whereas Android
			// makes a resampled bitmap.
			return new Bitmap(src.Data, dstWidth, dstHeight);
		}
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InMutable;
		}

		public static Bitmap DecodeFile(string pathName)
		{
			return File.Exists(pathName) ? DecodeByteArray(File.ReadAllBytes(pathName), 0, (int)new FileInfo(pathName).Length, null) : null;
		}

		/// <summary>A drawable resource: the app ships no picture files, so it is a blank bitmap.</summary>
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
		{
			return new Bitmap(new byte[0], 1, 1);
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			byte[] bytes = new byte[length];
			Array.Copy(data, offset, bytes, 0, length);
			int w, h;
			// Only PNG and JPEG headers are recognised, so GIF, WebP or BMP data, which Android
			// decodes, gives null here.
			if (!ReadSize(bytes, out w, out h))
				return null;
			return new Bitmap(bytes, w, h);
		}

		private static bool ReadSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			// PNG: signature, then the IHDR chunk with width and height.
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return true;
			}
			// JPEG: walk the segments to a start-of-frame marker.
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < b.Length && b[i] == 0xFF)
				{
					int marker = b[i + 1];
					int len = (b[i + 2] << 8) | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (b[i + 5] << 8) | b[i + 6];
						width = (b[i + 7] << 8) | b[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;

		public Point() {}

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public class Paint : Java.Lang.Object
	{
		public float TextSize { get; set; }

		public float StrokeWidth { get; set; }
	}

	public class Canvas : Java.Lang.Object
	{
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
		}
	}

	public struct Color
	{
		public byte R, G, B, A;

		public Color(int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public static readonly Color Red = new Color(255, 0, 0, 255);
		public static readonly Color White = new Color(255, 255, 255, 255);
		public static readonly Color Transparent = new Color(0, 0, 0, 0);

		public int ToArgb()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}

		public static implicit operator int(Color color)
		{
			return color.ToArgb();
		}

		public static Color ParseColor(string colorString)
		{
			// Only hex strings parse here; Android also accepts colour names such as red, which
			// throw FormatException in this stub.
			uint v = Convert.ToUInt32(colorString.TrimStart('#'), 16);
			if (colorString.Length == 7)
				v |= 0xFF000000;
			return new Color((int)((v >> 16) & 0xFF), (int)((v >> 8) & 0xFF), (int)(v & 0xFF), (int)(v >> 24));
		}

		public override string ToString()
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
		}
	}

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public class Typeface : Java.Lang.Object
	{
		public string Name { get; private set; }

		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			return new Typeface() { Name = path };
		}
	}
}
