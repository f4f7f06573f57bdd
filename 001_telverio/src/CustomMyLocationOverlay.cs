/*
 * Draws the current location on an osmdroid map as a person bitmap in place of the base overlay's
 * marker. The bitmap is decoded from app resources on first use and cached. Draw projects the
 * location to screen pixels and offsets it by the hotspot.
 */
using Android.Graphics;
using Android.Views;
using Android.App;

using Osmdroid;
using Osmdroid.Api;
using Osmdroid.Util;
using Osmdroid.Views;
using Osmdroid.Views.Overlay;
using Android.Content;

namespace telverio
{
    class CustomMyLocationOverlay : SimpleLocationOverlay
    {
        private Bitmap _marker;
        // Context
        private Context _context;

        /// <summary>
        /// Buffer that ToPixels fills on each draw, so it holds only the latest projected position.
        /// </summary>
        private Point screenCoords = new Point();

        public CustomMyLocationOverlay(Context ctx, IResourceProxy pResourceProxy):base (ctx, pResourceProxy)
        {
            _context = ctx;
        }

        protected Bitmap PersonIcon
        {
            get
            {
                // Decoded on first read only; a bitmap assigned through the setter replaces the
                // resource image.
                if (_marker == null)
                {
                    _marker = BitmapFactory.DecodeResource(_context.Resources, Resource.Drawable.person);
                }
                return _marker;

            }
            set
            {
                _marker = value;
            }
        }

        // Standard Draw
        public override void Draw(Canvas c, MapView osmv, bool shadow)
        {
             // Nothing is drawn on the shadow pass or while no location is known.
             if (!shadow && MLocation != null)
             {
                 // translate the GeoPoint to screen pixels
                 Projection pj = osmv.Projection;
                 pj.ToPixels(MLocation, screenCoords);

                 // Move image anchor point to the person hotspot
                 c.DrawBitmap(PersonIcon, screenCoords.X - PersonHotspot.X, 
                                 screenCoords.Y - PersonHotspot.Y, MPaint);
             }
         }
    }
}
