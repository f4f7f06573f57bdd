using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using telverio;

namespace customfragment
{
    /// <summary>
    /// Fragment that only shows the background layout; its bitmaps are released when it is
    /// destroyed.
    /// </summary>
    public class BackgroundFragment : telverio.SBFragment
    {
        public BackgroundFragment()
            : base()
        {
        }

        private ViewGroup _container = null;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            RelativeLayout view = (RelativeLayout)inflater.Inflate(Resource.Layout.Background, container, false);
            // Keeps this fragment's own view, not the parent container that other fragments' views
            // may share, so the recycling in OnDestroy covers only its own bitmaps.
            _container = view;
            telverio.UITools.ChangeFont(Activity, view, telverio.MainActivity.HelveticaFont);

            return view;
        }


        public override void OnDetach()
        {
            base.OnDetach();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            telverio.UITools.RecyclesBitmaps(_container);
        }
    }
}
