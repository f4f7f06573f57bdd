/*
 * Lists the comments of one balade or POI. setObject records the object and its id without
 * touching any view, so it can run before the page exists. Each OnResume with an object switches
 * the bar to search mode, registers this page for the bar, and gives the ListView a new
 * AvisAdapter built for that id.
 */
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Android.App;
using Android.Content;
using Android.Util;

namespace telverio
{
    public class FragmentCommentList : SBFragment, ISearchListener, SearchView.IOnQueryTextListener
    {
        private ViewGroup _container;
        private BDDObject _currentObject;
        private int _currentId;

        public FragmentCommentList()
            : base()
        {
            
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.CommentPageList, container, false);
            _container = container;
            UITools.ChangeFont(Activity, view, MainActivity.HelveticaFont);

            return view;
        }

        public void setObject(BDDObject obj)
        {
            _currentObject = obj;

            // An object of neither type leaves the previous id in place.
            if (_currentObject is Balade)
            {
                _currentId = (_currentObject as Balade).id;
            }
            else if (_currentObject is POI)
            {
                _currentId = (_currentObject as POI).id;
            }
        }


        public override void OnResume()
        {
            base.OnResume();

            if (_currentObject == null)
                return;
            
            MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.SEARCH_MODE);
            MainActivity.mainActivity.RegisterSearchCallback(this);
            

            ListView lv = _container.FindViewById<ListView>(Resource.Id.comment_listview);
            // A new adapter on each resume, so coming back to the page rebuilds the list from the
            // id.
            lv.Adapter = new AvisAdapter(MainActivity.mainActivity, _currentId, lv);
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }

        /// <summary>
        /// Implemented by the host activity; FragmentComment casts the activity to this interface
        /// to open the list.
        /// </summary>
        public interface OnCommentListSelectedListener
        {
            void OpenCommentListFragment(BDDObject obj);
        }

        #region ISearchListener implementation

        public bool ShowSearch()
        {
            return false;
        }

        public bool ShowAdvancedSearch()
        {
            return false;
        }

        /// <summary>
        /// Short title for the bar, or null for an object of neither type.
        /// </summary>
        public string GetTitle()
        {
            if (_currentObject is Balade)
            {
                return (_currentObject as Balade).shortTitle;
            }
            else if (_currentObject is POI)
            {
                return (_currentObject as POI).shortTitle;
            }
            return null;
        }

        #endregion

        #region Android.Widget.SearchView.IOnQueryTextListener implementation

        /// <summary>
        /// True reports the query as handled; nothing is done with it.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            return true;
        }

        #endregion
    }
}
