// Stand-in for Java's java.io.File.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			// GetFullPath also resolves ".." parts, which Java's getAbsolutePath keeps.
			AbsolutePath = System.IO.Path.GetFullPath(path);
		}

		public string AbsolutePath { get; }
	}
}
