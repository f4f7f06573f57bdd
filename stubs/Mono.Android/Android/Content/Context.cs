// Stand-in for Android's android.content.Context.
namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
	}
}
