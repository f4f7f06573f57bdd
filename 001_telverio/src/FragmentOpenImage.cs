/*
 * The fragment shows no content of its own. It creates through its base class and, on destroy,
 * recycles the bitmaps under its view. It also declares a listener interface that takes an
 * Illustration.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace telverio
{
	public class FragmentOpenImage : SBFragment
	{
        public FragmentOpenImage()
		{
			;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            
		}

        public override void OnDestroy()
        {
            base.OnDestroy();
            UITools.RecyclesBitmaps(View);
        }

        public interface OnHeadlineSelectedListener
        {
            void OnItemSelected(Illustration illustration);
        }
	}
}
