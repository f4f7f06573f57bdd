// Stand-in for Android's android.view.View.
namespace Android.Views
{
	public partial class View : Java.Lang.Object
	{
	}
}
