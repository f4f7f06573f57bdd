using System.IO;

namespace telverio
{
	/// <summary>
	/// The app's folders in its private storage.
	/// </summary>
	public static class ResourceManager
	{
		public enum DIRECTORY { ROOT, ICON, BUTTON, BACKGROUND, POI, GPX, ILLUSTRATIONS, TILES }

		public static string GetRootPath()
		{
			return Main.mainActivity.FilesDir.AbsolutePath;
		}

		/// <summary>
		/// The absolute path of the folder, made when missing.
		/// </summary>
		public static string GetFolder(DIRECTORY directory)
		{
			string path = directory == DIRECTORY.ROOT ? GetRootPath() : Path.Combine(GetRootPath(), directory.ToString());
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
