// Stand-in for the ad SDK's com.galrelio.android.library.model.SASAdElement: the ad that a load
// served. The stand-in serves none, so none is ever made.
namespace Com.Galrelio.Android.Library.Model
{
	public class SASAdElement : Java.Lang.Object
	{
		protected SASAdElement () { }
	}
}
