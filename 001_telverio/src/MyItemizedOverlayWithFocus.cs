/*
 * Osmdroid focus overlay that passes every constructor argument to the base overlay and only
 * changes the text size of its title and description paints.
 */
using System;
using System.Collections.Generic;
using String = System.String;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

using Osmdroid;
using Osmdroid.Util;
using Osmdroid.Views;
using Osmdroid.Views.Overlay;
using Osmdroid.Api;

namespace telverio
{
    class MyItemizedOverlayWithFocus : ItemizedOverlayWithFocus
    {
        public MyItemizedOverlayWithFocus(System.Collections.IList p0, Drawable p1, Drawable p2, int p3, IOnItemGestureListener p4, IResourceProxy p5)
            : base(p0, p1, p2, p3, p4, p5) 
        {

            // Both paints get text size 18 as soon as the overlay is built.
            MDescriptionPaint.TextSize = 18;
            MTitlePaint.TextSize = 18;
        }


        private const int DescriptionLineHeight = 20; // pixels
        private const int DescriptionMaxwidth = 300;
    }
}
