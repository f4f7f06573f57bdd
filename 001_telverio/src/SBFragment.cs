/*
 * Base fragment for the screens shown here. It registers for UIManager base updates on attach and
 * unregisters on destroy. The attaching activity is kept in _activity until detach. The created
 * view gets the app font, and an AutoRefreshActivity spinner is hidden once the view exists.
 * BaseUpdate does nothing until a subclass overrides it.
 */
using Android.App;
using Android.Views;
using Android.Content;
using Android.OS;

namespace telverio
{
    public class SBFragment : Fragment, BaseUpdateListener
    {
        protected Activity _activity;
        public SBFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            UITools.ChangeFont(this.Activity, view, MainActivity.HelveticaFont);
            return view;
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
            UIManager.Instance.UnregisterBaseUpdateListener(this);
            UITools.RecyclesBitmaps(null);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Only an AutoRefreshActivity has a spinner to hide; any other host is left alone.
            var activity = this.Activity as AutoRefreshActivity;
            if (activity != null)
            {
                activity.HideSpinner();
            }
        }

        public virtual void BaseUpdate()
        {
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            _activity = activity;
            UIManager.Instance.RegisterBaseUpdateListener(this);
        }
        public override void OnDetach()
        {
            base.OnDetach();
            _activity = null;
        }
    }
}
