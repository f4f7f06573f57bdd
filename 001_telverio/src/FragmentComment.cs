/*
 * Lets the user rate and comment on one balade or POI, and shows how the existing comments spread
 * over the five ratings. setObject stores the object and starts an async fetch of its comments.
 * When the page has an object, OnResume shows the object's note, attaches the click handlers once
 * per view, sizes the breakdown and draws it. The fetch and OnResume can finish in either order,
 * so both call UpdateListNote, which draws only while the rows exist. The send button checks the
 * fields, posts a rating or a full comment, then asks the host activity to open the comment list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;

namespace telverio
{
    public class FragmentComment : SBFragment, ISearchListener, SearchView.IOnQueryTextListener
    {
        private ViewGroup _container;
        private BDDObject _currentObject;
        /// <summary>
        /// Id whose comments are fetched; an object of neither type leaves the previous id in
        /// place.
        /// </summary>
        private int _currentId;
        /// <summary>
        /// Rating picked with the stars, 1 to 5, or 0 until a star is clicked; it is sent as
        /// note_moy.
        /// </summary>
        private int _currentNote;
        /// <summary>
        /// The five breakdown rows; null before OnResume and after OnDetach, which makes
        /// UpdateListNote skip drawing.
        /// </summary>
        private List<LinearLayout> list_note;
        /// <summary>
        /// Comments from the last fetch; null before it ends or when it fails.
        /// </summary>
        private List<Comment> list;
        /// <summary>
        /// Rating labels; empty until OnResume fills them.
        /// </summary>
        private List<string> desc = new List<string>();
        /// <summary>
        /// The page view whose stars and buttons have their click handlers.
        /// </summary>
        private View _clicksView;
        public FragmentComment()
            : base()
        {
            
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.CommentPage, container, false);
            _container = container;
            UITools.ChangeFont(Activity, view, MainActivity.HelveticaFont);

            return view;
        }

        /// <summary>
        /// May run before the view exists. The titles are set only when the container is known, and
        /// OnResume sets them again. The comment fetch starts either way and ends later, because
        /// GetComments is not awaited.
        /// </summary>
        public void setObject(BDDObject obj)
        {

            _currentObject = obj;
            
            if (_currentObject is Balade)
            {
                _currentId = (_currentObject as Balade).id;
                if (_container != null)
                {
                    TextView t = _container.FindViewById<TextView>(Resource.Id.ctxt_title);
                    if (t != null)
                        t.Text = Customisation.Config("AvisTitleBalade");
                    TextView t2 = _container.FindViewById<TextView>(Resource.Id.ctxt_titleNote);
                    if (t2 != null)
                        t2.Text = Customisation.Config("AvisNoteBalade");
                }
                
            }
            else if (_currentObject is POI)
            {
                _currentId = (_currentObject as POI).id;
                if (_container != null)
                {
                    TextView t = _container.FindViewById<TextView>(Resource.Id.ctxt_title);
                    if (t != null)
                        t.Text = Customisation.Config("AvisTitlePOI");
                    TextView t2 = _container.FindViewById<TextView>(Resource.Id.ctxt_titleNote);
                    if (t2 != null)
                        t2.Text = Customisation.Config("AvisNotePOI");
                }
            }

            GetComments(_currentId);
        }


        public override void OnDetach()
        {
            base.OnDetach();
            // A fetch still running after the detach then finds no rows and draws nothing.
            list_note = null;
        }


        public override void OnResume()
        {
            base.OnResume();

            // Without an object nothing is set up, not even the click handlers.
            if (_currentObject == null)
                return;

            //////////////////
            // misct
            MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.SEARCH_MODE);
            // Makes this page the bar's search listener, so the bar gets its title and search
            // answers from here.
            MainActivity.mainActivity.RegisterSearchCallback(this);

            // Ordered from the lowest rating through great; index i labels rating i + 1, so this
            // list needs five entries.
            desc = new List<string>() { GetString(Resource.String.comment_none), GetString(Resource.String.comment_bad), GetString(Resource.String.comment_good), GetString(Resource.String.comment_nice), GetString(Resource.String.comment_great)};


            // Reset first, so an object of neither type shows 0.
            _container.FindViewById<widgetIconNote>(Resource.Id.com_widget_note).SetNote(0);
            if (_currentObject is Balade)
            {
                _container.FindViewById<widgetIconNote>(Resource.Id.com_widget_note).SetNote(((Balade)_currentObject).note);
            }
            else if (_currentObject is POI)
            {
                _container.FindViewById<widgetIconNote>(Resource.Id.com_widget_note).SetNote(((POI)_currentObject).note);
            }
                

            // Attached once per view: a later resume of the same page adds no second handler.
            if (_clicksView != View)
            {
                _clicksView = View;
                //////////////////
                /// notes
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star1).Click += (object sender, EventArgs e) =>
                    {
                        ComChooseNote(1);
                    };
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star2).Click += (object sender, EventArgs e) =>
                    {
                        ComChooseNote(2);
                    };
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star3).Click += (object sender, EventArgs e) =>
                    {
                        ComChooseNote(3);
                    };
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star4).Click += (object sender, EventArgs e) =>
                    {
                        ComChooseNote(4);
                    };
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star5).Click += (object sender, EventArgs e) =>
                    {
                        ComChooseNote(5);
                    };

                //////////////////
                // post
                _container.FindViewById(Resource.Id.com_btnSend).Click += (object sender, EventArgs e) =>
                    {
                        Comment c = new Comment();
                        c.author = Activity.FindViewById<EditText>(Resource.Id.edit_author).Text;
                        c.author_email = Activity.FindViewById<EditText>(Resource.Id.edit_mail).Text;
                        c.content = Activity.FindViewById<EditText>(Resource.Id.edit_comment).Text;
                        // 0 when no star was clicked.
                        c.note_moy = _currentNote;

                        // First check: written text needs both author and email, and the dialog
                        // stops the send.
                        if (c.content.Length > 0)
                            if (c.author.Length == 0 || c.author_email.Length == 0)
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                                builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                                builder.SetTitle("Vous devez renseigner les champs auteur et email");
                                builder.SetPositiveButton("Fermer", delegate(object s, DialogClickEventArgs dlg) { });
                                Dialog dialog = builder.Create();
                                dialog.Show();
                                return;
                            }

                        // A balade needs author and email even for a rating alone; a POI rating
                        // with no text is posted without that check.
                        if (_currentObject is Balade)
                        {
                            if (c.author.Length == 0 || c.author_email.Length == 0)
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                                builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                                builder.SetTitle("Vous devez renseigner les champs auteur et email");
                                builder.SetPositiveButton("Fermer", delegate(object s, DialogClickEventArgs dlg) { });
                                Dialog dialog = builder.Create();
                                dialog.Show();
                            }
                            else
                            {
                                // Empty text posts only the rating; otherwise the whole Comment,
                                // with author, email and rating, is posted.
                                if (c.content.Length == 0)
                                {
                                    VersionManager.Instance.PostNoteForBaladeAsync(_currentObject as Balade, (int)c.note_moy);
                                }
                                else
                                {
                                    VersionManager.Instance.PostCommentForBaladeAsync(_currentObject as Balade, c);
                                
                                }
                                // Opens the comment list right after starting the post.
                                OpenCommentList();
                            }
                        }
                        else if (_currentObject is POI)
                        {
                            if (c.content.Length == 0)
                            {
                                VersionManager.Instance.PostNoteForPOIAsync(_currentObject as POI, (int)c.note_moy);
                            }
                            else
                            {
                                VersionManager.Instance.PostCommentForPOIAsync(_currentObject as POI, c);
                            }
                            OpenCommentList();
                        }
                    };

                //////////////////
                // select title
                _container.FindViewById(Resource.Id.ll_titleButton).Click += (object sender, EventArgs e) =>
                    {
                        OpenCommentList();
                    };
            }

            //////////////////
            /// note anim
            DisplayMetrics metrics = MainActivity.mainActivity.Resources.DisplayMetrics;
            // Two thirds of the screen width: 1080 pixels gives 720. UpdateListNote reads this
            // width back from the layout to size each row.
            int width = (int)(metrics.WidthPixels / 3f * 2);
            _container.FindViewById(Resource.Id.ll_titleButton).LayoutParameters.Width = width;

            // Rows from l05 to l41; the row at index i shows how many comments have rating i + 1,
            // under the label desc[i].
            list_note = new List<LinearLayout>() { 
                _container.FindViewById<LinearLayout>(Resource.Id.l05),
                _container.FindViewById<LinearLayout>(Resource.Id.l14),
                _container.FindViewById<LinearLayout>(Resource.Id.l23),
                _container.FindViewById<LinearLayout>(Resource.Id.l32),
                _container.FindViewById<LinearLayout>(Resource.Id.l41)};
            // Comments fetched before this resume are drawn now.
            UpdateListNote();

            // Sets the titles again in case setObject ran before the container was known.
            if (_currentObject is Balade)
            {
                TextView t = _container.FindViewById<TextView>(Resource.Id.ctxt_title);
                if (t != null)
                    t.Text = Customisation.Config("AvisTitleBalade");
                TextView t2 = _container.FindViewById<TextView>(Resource.Id.ctxt_titleNote);
                if (t2 != null)
                    t2.Text = Customisation.Config("AvisNoteBalade");

            }
            else if (_currentObject is POI)
            {
                 TextView t = _container.FindViewById<TextView>(Resource.Id.ctxt_title);
                 if (t != null)
                     t.Text = Customisation.Config("AvisTitlePOI");
                 TextView t2 = _container.FindViewById<TextView>(Resource.Id.ctxt_titleNote);
                 if (t2 != null)
                     t2.Text = Customisation.Config("AvisNotePOI");
            }


        }

        private void OpenCommentList()
        {
            FragmentCommentList.OnCommentListSelectedListener listener;

            try
            {
                // The host activity must implement OnCommentListSelectedListener; a failed cast is
                // a SystemException and is rethrown with the activity's name.
                listener = (FragmentCommentList.OnCommentListSelectedListener)Activity;
            }
            catch (SystemException e)
            {
                throw new SystemException(Activity.ToString() + " must implement OnIllustrationSelectedListener " + e.ToString());
            }

            listener.OpenCommentListFragment(_currentObject);
        }

        private void ComChooseNote(int note)
        {
            _currentNote = note;
            // Six stars, star0 to star5; star i is checked when i <= note, so star0 is checked for
            // every pick. For note 3, star0 to star3 are checked and star4 and star5 are not.
            List<widgetImageButtonCustomisable> list_star = new List<widgetImageButtonCustomisable>()
            {
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star0),
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star1),
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star2),
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star3),
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star4),
                _container.FindViewById<widgetImageButtonCustomisable>(Resource.Id.com_star5)
            };

            for (int i = 0; i < list_star.Count; ++i)
            {
                list_star[i].Checked = (i <= _currentNote);
            }

            // The label index is note - 1 held inside the desc range: note 3 shows desc[2], and
            // note 0 would show desc[0].
            _container.FindViewById<TextView>(Resource.Id.com_txt_note).Text = desc[Math.Min(desc.Count - 1, Math.Max(0, _currentNote - 1))];
        }

        private async void GetComments(int id)
        {
            // Only LaunchRequest runs on a thread-pool thread through Task.Run; after the await,
            // parsing and drawing continue in the caller's synchronization context.
            String request = VersionManager.Instance.ConstructRequest("getComment", id, false);
            string str = await Task<string>.Run(() =>
                {
                    return VersionManager.Instance.LaunchRequest(request);
                });

            ListComment lc = VersionManager.Instance.ReceiveJSONUpdate<ListComment>(str);
            // An unparsable reply or a failed request leaves lc null: the breakdown then counts
            // no comment.
            list = lc != null ? lc.liste_comment : null;
            UpdateListNote();
        }

        private void UpdateListNote()
        {
            // Skipped when the page was detached or not yet resumed; OnResume draws the result then.
            if (list_note != null)
            {
                // The width set in OnResume, two thirds of the screen.
                float width = (float)_container.FindViewById(Resource.Id.ll_titleButton).LayoutParameters.Width;

                for (int i = 0; i < list_note.Count; ++i)
                {
                    LinearLayout ll = list_note[i];

                    float c = 0;
                    
                    float percentage = 0;

                    if (list != null && list.Count > 0)
                    {
                        // The rating is cast to int, so 2.7 counts as 2; ratings outside 1..5 fall
                        // in no row.
                        IEnumerable<Comment> res = list.Where(item => item != null && (int)item.note_moy == i + 1);
                        c = res.ToList().Count;
                        
                        // c is a float, so the share is a fraction: 3 of 10 comments gives 0.3.
                        percentage = c / list.Count;
                    }

                    TextView tvdesc = ll.FindViewById<TextView>(Resource.Id.ltxt_desc);
                    tvdesc.Text = desc[i];


                    TextView tv = ll.FindViewById<TextView>(Resource.Id.ltxt);
                    // Singular word for 0 and 1 comments, plural above 1.
                    tv.Text = String.Format("({0} {1})", (int)c, c > 1 ? GetString(Resource.String.comment_carac_plur) : GetString(Resource.String.comment_carac));

                    View v1 = ll.FindViewById(Resource.Id.lv1);
                    View v2 = ll.FindViewById(Resource.Id.lv2);

                    // The label and the count take a quarter each, and the two bars split the
                    // remaining half by share. With width 720 and share 0.3, the filled bar gets
                    // 108 pixels and the other 252; with no comments the filled bar gets 0.
                    tvdesc.LayoutParameters.Width = (int)(width / 4f);
                    tv.LayoutParameters.Width = (int)(width / 4f);

                    v1.LayoutParameters.Width = (int)(width / 2f * percentage);
                    v2.LayoutParameters.Width = (int)(width / 2f * (1-percentage));
                }
            }
        }

        /// <summary>
        /// Implemented by the host activity to open this page for an object.
        /// </summary>
        public interface OnCommentSelectedListener
        {
            void OpenCommentFragment(BDDObject obj);
        }

        #region ISearchListener implementation

        /// <summary>
        /// Answers false to both search questions the bar asks through the callback registered in
        /// OnResume.
        /// </summary>
        public bool ShowSearch()
        {
            return false;
        }

        public bool ShowAdvancedSearch()
        {
            return false;
        }

        
        /// <summary>
        /// Bar title: the object's short title, or null for an object of neither type.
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
