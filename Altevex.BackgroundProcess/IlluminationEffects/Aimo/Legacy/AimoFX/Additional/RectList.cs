/*
 * Extension methods on a Rectangle list type that scale, order, measure and translate rectangle
 * layouts. Resize and SortRectList change the list in place and return the same instance, so
 * GetOutlineSize and GetOutlinePosition, which sort, also reorder the caller's list;
 * MoveIntoPosition returns a new list instead. GetLowestX and GetLowestY read the first element,
 * so they need at least one rectangle, while the outline methods handle zero and one rectangle
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Additional
{
    public class RectList : List<Rectangle>
    {

    }

    public static class RectListEx
    {
        /// <summary>
        /// As in the point version, a factor above 1 is inverted, so 4 scales by 0.25. Position and
        /// size are truncated to int, so (10, 6, 5, 3) at 0.5 becomes (5, 3, 2, 1), and each slot
        /// of this list is overwritten.
        /// </summary>
        public static RectList Resize(this RectList rects, double factor)
        {

            if (factor > 1)
                factor = 1 / factor;

            for (int i = 0; i < rects.Count; i++)
            {
                Rectangle r = new Rectangle((int)(rects[i].X * factor), (int)(rects[i].Y * factor), (int)(rects[i].Width * factor), (int)(rects[i].Height * factor));
                rects[i] = r;
            }

            return rects;
        }

        public static RectList SortRectList(this RectList rects)
        {
            // Bubble sort in place into reading order. Two neighbours whose tops differ by less
            // than a third of the first one's height (integer division) count as one row and are
            // ordered by Left; all others are ordered by Top. A height of 9 gives a threshold of
            // 3, so tops 10 and 12 share a row and tops 10 and 13 do not.
            for (int end = rects.Count; end > 1; end--)
            {
                for (int i = 0; i < end - 1; ++i)
                {
                    if (IsClose(rects[i].Top, rects[i + 1].Top, rects[i].Height / 3))
                    {
                        if (rects[i].Left > rects[i + 1].Left)
                        {
                            Rectangle temp = rects[i + 1];
                            rects[i + 1] = rects[i];
                            rects[i] = temp;
                        }
                    }
                    else if (rects[i].Top > rects[i + 1].Top)
                    {
                        Rectangle temp = rects[i + 1];
                        rects[i + 1] = rects[i];
                        rects[i] = temp;
                    }


                }
            }

            return rects;
        }

        public static Size GetOutlineSize(this RectList rects)
        {
            if (rects.Count < 1)
                return new Size(0, 0);

            if (rects.Count == 1)
                return rects[0].Size;

            rects = SortRectList(rects);

            Size chassisSize = new Size(0, 0);

            // The size spans the bounds of all rectangles, so a wider row of any place counts.
            chassisSize.Width += rects.Max(r => r.Right) - rects.GetLowestX();
            chassisSize.Height += rects.Max(r => r.Bottom) - rects.GetLowestY();

            return chassisSize;
        }

        public static Point GetOutlinePosition(this RectList rects)
        {
            if (rects.Count < 1)
                return new Point(0, 0);

            if (rects.Count == 1)
                return new Point(rects[0].X, rects[0].Y);

            RectList rectsSorted = SortRectList(rects);

            // After sorting, the first rectangle is the leftmost of the top row, which need not
            // hold the smallest X: height-10 rectangles at (10, 0) and (2, 40) give (10, 0).
            Point origin = rectsSorted[0].Location;

            return origin;
        }

        public static RectList FitIntoSize(this RectList rects, Size newSize, Size oldSize)
        {
            double factorWidth = (double)newSize.Width / oldSize.Width;
            double factorHeight = (double)newSize.Height / oldSize.Height;

            // The larger ratio is taken, and Resize inverts it if it is above 1: new 960x540 over
            // old 1920x1080 gives 0.5, and new 3840x1080 gives 2, which is applied as 0.5.
            double factor = Math.Max(factorWidth, factorHeight);

            return rects.Resize(factor);

        }

        public static RectList MoveIntoPosition(this RectList rects, Point newPosition, Size maxSize, bool IsSorted = true)
        {
            RectList newRects = new RectList();

            // The offset puts the smallest X and the smallest Y, each taken on its own, on
            // newPosition; rectangles at (5, 8) and (9, 2) moved to (0, 0) shift by (-5, -2).
            Point toMove = new Point(newPosition.X - rects.GetLowestX(), newPosition.Y - rects.GetLowestY());

            for (int i = 0; i < rects.Count; i++)
            {
                Rectangle currentR = rects[i];
                currentR.X += toMove.X;
                currentR.Y += toMove.Y;

                newRects.Add(currentR);
            }

            return newRects;
        }

        private static bool IsClose(double a, double b, double thresh)
        {
            // The comparison is strict, so a difference equal to the threshold is not close, and a
            // threshold of 0 makes nothing close.
            return Math.Abs(a - b) < thresh;
        }

        public static int GetLowestX(this RectList rects)
        {
            int minX = rects[0].X;

            for (int i = 1; i < rects.Count; i++)
            {
                var x = rects[i].X;

                if (x < minX)
                    minX = x;
            }

            return minX;
        }

        public static int GetLowestY(this RectList rects)
        {
            int minY = rects[0].Y;

            for (int i = 1; i < rects.Count; i++)
            {
                var y = rects[i].Y;

                if (y < minY)
                    minY = y;
            }

            return minY;
        }


    }
}
