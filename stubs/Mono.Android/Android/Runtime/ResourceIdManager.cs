// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager: the generated Resource class calls it
// from its static constructors. Here it gives each styleable array that the class leaves empty an
// array of its own, so that a styleable is known by its array.
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
			System.Type styleable = Android.App.Host.ResourceClass("styleable");
			if (styleable == null)
				return;
			foreach (FieldInfo f in styleable.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (f.FieldType == typeof(int[]) && f.GetValue(null) == null)
				{
					int count = styleable.GetFields().Count(i => i.IsLiteral && i.Name.StartsWith(f.Name + "_"));
					f.SetValue(null, new int[count]);
				}
			}
		}
	}
}
