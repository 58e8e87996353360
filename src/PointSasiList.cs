/*
 * Keeps two parallel lists, sprite sequences and their map points, where index i of one belongs to
 * index i of the other. AddPointSasi appends to both, converts the point to canvas coordinates,
 * places the sprite on the canvas and starts its key frames. AdjustPositionFromMap later
 * repositions every sprite from its stored point, and RemoveAllFromCanvas takes them all off the
 * canvas and empties both lists.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace WpfGameLib
{
    // ------------------------------------------
    // -------------- PointSasiList -------------
    // ------------------------------------------
    public class PointSasiList
    {
        List<SpriteAnimatedSequenceImage> mSasiImages;
        List<Point> mAbsoluteLocations;

        public int Count
        {
            // Counts the points list, which stays the same length as the sprite list.
            get { return mAbsoluteLocations.Count; }
        }

        public PointSasiList()
        {
            mSasiImages = new List<SpriteAnimatedSequenceImage>();
            mAbsoluteLocations = new List<Point>();
        }

        public void Clear()
        {
            mSasiImages.Clear();
            mAbsoluteLocations.Clear();
        }

        public void AdjustPositionFromMap(RectCanvas gc)
        {
            for (int iT = 0; iT < mAbsoluteLocations.Count; ++iT)
            {
                // Passes the stored map point, not a converted one, so the canvas does the
                // conversion again each time.
                gc.AdjustPositionFromMap(mSasiImages[iT], mAbsoluteLocations[iT]);
            }
        }

        public bool AddPointSasi(RectCanvas gc, Point aPt, SpriteAnimatedSequenceImage aSasi, String aName, out String aErrmsg)
        {
            aErrmsg = null;
            // Both lists grow before the canvas add, so on a false return the entry stays listed
            // and still counts.
            mAbsoluteLocations.Add(aPt);
            mSasiImages.Add(aSasi);
            // Converts the map point to canvas coordinates for the first placement.
            Point lV = RectCanvas.AdjustPositionFromMap(new Point(aPt.X, aPt.Y));
            if (!aSasi.AddAnimationToCanvas(gc, aName, lV.X, lV.Y, null, out aErrmsg))
            {
                return false;
            }
            // Key frames start only after the sprite is on the canvas.
            aSasi.BeginKeyFrameAnimation(gc);
            return true;
        }

        public void RemoveAllFromCanvas(RectCanvas gc)
        {
            foreach (SpriteAnimatedSequenceImage lSasi in mSasiImages)
            {
                gc.RemoveSasi(lSasi);
            }
            // Clears both lists only after every sprite has been removed.
            Clear();
        }
    }
}
