/*
 * Shows the current pack's balades, POIs and optional sponsor in a Gallery, and builds a new
 * adapter on each resume, pack change and update. The balade and POI lists are cached in static
 * fields, so all instances share them until SetPack or BaseUpdate clears them. They are shuffled
 * in place once each time the static shuffle flags are set. CreateCarrousel adds the sections in a
 * fixed order, and OnCarrouselItemClick relies on that order to turn a clicked position back into
 * an object. The last chosen object is kept so the next rebuild can select it again.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using UrlImageViewHelper;

namespace telverio
{
    public class FragmentCarrousel : SBFragment
    {
        private ViewGroup _container = null;
        /// <summary>
        /// Public and static, so any code can request one reshuffle of the shared balade list on
        /// its next read; the getter then clears the flag, and later reads keep that order.
        /// </summary>
        public static bool shuffle_balades = true;
        public static bool shuffle_pois = true;
        /// <summary>
        /// Object to select again on the next CreateCarrousel; set by ScrollToLastSelected and by
        /// each item click.
        /// </summary>
        private BDDObject lastSelected;
        private Pack _currentPack;
        public Pack CurrentPack
        {
            // Falls back to the application's default pack while none is set, so readers get null
            // only if that default is null too.
            get
            {
                if (_currentPack == null)
                {
                    _currentPack = Main.MainApplication.Default_Pack;
                }
                return _currentPack;
            }
            set
            {
                if (value == null)
                {
                    _currentPack = Main.MainApplication.Default_Pack;
                }
                _currentPack = value;
            }
        }

        /// <summary>
        /// Cached statically; SetPack and BaseUpdate clear them, so they are read again for the
        /// current pack.
        /// </summary>
        private static List<Balade> _balades = null;
        private static List<POI> _pois = null;
        private Sponsor _sponsor;

        private List<Balade> balades
        {
            // Reads the pack's balades once into the shared cache. Without a pack it returns a
            // fresh empty list and caches nothing, so a later read with a pack still queries the
            // database.
            get
            {
                if (_balades == null)
                {
                    if (CurrentPack != null)
                    {
                        _balades = DatabaseManager.Instance.GetBaladesOfPack(CurrentPack, null);
                    }
                    else
                    {
                        return new List<Balade>();
                    }
                }
                if (shuffle_balades)
                {
                    Other.Shuffle<Balade>(_balades);
                    shuffle_balades = false;
                }
                return _balades;
            }
        }

        private List<POI> pois
        {
            get
            {
                if (_pois == null)
                {
                    if (CurrentPack != null)
                    {
                        _pois = DatabaseManager.Instance.GetPOIsOfPack(CurrentPack);
                    }
                    else
                    {
                        return new List<POI>();
                    }
                }
                if (shuffle_pois)
                {
                    Other.Shuffle<POI>(_pois);
                    shuffle_pois = false;
                }
                return _pois;
            }
        }

        private Sponsor sponsor
        {
            get
            {
                // A null sponsor from the database is not cached, so each read for a pack without
                // a sponsor queries again.
                if (_sponsor == null)
                {
                    if (CurrentPack != null)
                    {
                        _sponsor = DatabaseManager.Instance.GetSponsorOfPack(CurrentPack);
                    }
                    else
                    {
                        return null;
                    }
                }
                return _sponsor;
            }
        }

        
        public FragmentCarrousel()
            : base()
        {
            
        }

        /// <summary>
        /// Clears the three caches and rebuilds at once, but leaves the shuffle flags alone, so the
        /// new lists are shuffled only if a flag is still set. The using block disposes the
        /// returned Gallery wrapper and accepts the null returned when there is no activity or
        /// gallery.
        /// </summary>
        public void SetPack(Pack _pack)
        {
            CurrentPack = _pack;
            _balades = null;
            _pois = null;
            _sponsor = null;
            using (var carrousel = CreateCarrousel())
            {

            }
        }

        /// <summary>
        /// Only stores the object; the selection is applied when CreateCarrousel next runs.
        /// </summary>
        public void ScrollToLastSelected(BDDObject o)
        {
            lastSelected = o;
        }

        CarrouselArrayAdapter carrouselAdapter;

        #region Fragment Override

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.Carrousel, container, false);
            // Keeps the parent container, not the inflated view: CreateCarrousel and OnDestroy
            // search it for the gallery and the bitmaps.
            _container = container;
            UITools.ChangeFont(Activity, view, MainActivity.HelveticaFont);

            return view;
        }


        public override void OnResume()
        {
            base.OnResume();

            MainActivity.mainActivity.ChangeBarMode(MainActivity.BAR_MODE.NORMAL);
            
            using (var carrousel = CreateCarrousel())
            {

            }
        }

        /// <summary>
        /// Marks the pack for refresh, drops both cached lists and asks for both to be shuffled
        /// again before the rebuild reads them.
        /// </summary>
        public override void BaseUpdate()
        {
            CurrentPack.needRefresh = true;

            _balades = null;
            _pois = null;
            shuffle_balades = true;
            shuffle_pois = true;
            CreateCarrousel();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            UITools.RecyclesBitmaps(_container);
        }

        #endregion

        Gallery _clicksGallery;
        /// <summary>
        /// Returns null without an activity or a gallery; otherwise each call builds a new adapter
        /// from the cached lists.
        /// </summary>
        private Gallery CreateCarrousel()
        {
            if (Activity == null) return null;
            Gallery gallery = _container.FindViewById<Gallery>(Resource.Id.gallery);
            if (gallery == null) return null;

            carrouselAdapter = new CarrouselArrayAdapter(Activity);
            carrouselAdapter.max_element = 100;

            BaladCarrouselAdapter baladesAdapter = new BaladCarrouselAdapter(Activity, balades.ToArray());
            POICarrouselAdapter poiAdapter = new POICarrouselAdapter(Activity, pois.ToArray());
            // Order matters: OnCarrouselItemClick assumes the balades take the first positions,
            // the POIs come next and the sponsor comes last.
            carrouselAdapter.addSection(Customisation.Config("Section_Balade"), baladesAdapter);
            carrouselAdapter.addSection(Customisation.Config("Section_POI"), poiAdapter);
            if (sponsor != null)
            {
                Sponsor[] cSponsor = { sponsor };
                SponsorCarrouselAdapter sponsorAdapter = new SponsorCarrouselAdapter(Activity, cSponsor);
                carrouselAdapter.addSection("Sponsor", sponsorAdapter);
            }

            gallery.Adapter = carrouselAdapter;
            // The handler is added once per gallery, so a rebuild does not add another.
            if (_clicksGallery != gallery)
            {
                _clicksGallery = gallery;
                gallery.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs args)
                {
                    OnCarrouselItemClick(args.Position);
                };
            }
            
            if (lastSelected != null)
            {
                // Compared with ==; the first match is selected, and with no match the gallery
                // keeps its current selection.
                for (int i = 0; i < carrouselAdapter.Count; ++i)
                {
                    BDDObject o = carrouselAdapter.GetItem(i) as BDDObject;
                    if (o == lastSelected)
                    {
                        gallery.SetSelection(i);
                        break;
                    }
                }
            }

            return gallery;
        }

        private void OnCarrouselItemClick(int position)
        {
            // Maps a position back through the section order. For example, with 3 balades and 2
            // POIs, position 4 has the POI type and gives pois[4 - 3], the second POI.
            switch (carrouselAdapter.GetItemViewType(position))
            {
                case (int)CarrouselArrayAdapter.TYPE.BALADE:
                    Balade balade = balades[position];
                    UIManager.Instance.OnBaladeSelected(balade);
                    lastSelected = balade;
                    break;
                case (int)CarrouselArrayAdapter.TYPE.POI:
                    POI poi = pois[position - balades.Count];
                    UIManager.Instance.OnPOISelected(poi);
                    lastSelected = poi;
                    break;
                case (int)CarrouselArrayAdapter.TYPE.SPONSOR:
                    Sponsor s = sponsor;
                    UIManager.Instance.OnSponsorSelected(s);
                    lastSelected = s;
                    break;

            }
        }

        
    }
}
