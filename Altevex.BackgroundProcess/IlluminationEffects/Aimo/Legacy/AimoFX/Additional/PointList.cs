/*
 * Extension methods on a Point list type that copy, scale, translate and measure sets of points;
 * every method that returns a list builds a new one and leaves its input unchanged. Scaling goes
 * through FitIntoSize, which picks a width or height ratio and hands it to the private Resize. The
 * lowest/highest helpers feed the centering offsets, and all of them read the first point, so they
 * need a non-empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Additional
{
    public class PointList : List<Point>
    {
    }

    public static class PointListEx
    {
        /// <summary>
        /// Point is a struct, so each Add copies the value, and changing points in the copy leaves
        /// the source list as it was.
        /// </summary>
        public static PointList Clone(this PointList other)
        {
            PointList ret = new PointList();

            for (int i = 0; i < other.Count; i++)
            {
                ret.Add(other[i]);
            }

            return ret;
        }

        /// <summary>
        /// A factor above 1 is turned into its reciprocal, so this only shrinks or keeps size: 2
        /// acts as 0.5. Coordinates are cast to int, which truncates toward zero, so (7, 5) at 0.5
        /// gives (3, 2).
        /// </summary>
        private static PointList Resize(this PointList points, double factor)
        {
            PointList ret = new PointList();

            if (factor > 1)
                factor = 1 / factor;

            for (int i = 0; i < points.Count; i++)
            {
                Point p = new Point((int)(points[i].X * factor), (int)(points[i].Y * factor));
                ret.Add(p);
            }

            return ret;
        }

        public static PointList FitIntoSize(this PointList points, Size newSize, Size oldSize, bool isPartial)
        {
            // The division is done in double, so ratios below 1 are kept.
            double factorWidth = (double)newSize.Width / oldSize.Width;
            double factorHeight = (double)newSize.Height / oldSize.Height;

            double factor = Math.Min(factorWidth, factorHeight);

            // The non-short-circuit | evaluates both sides. The width ratio is used for a
            // reference size wider than tall or for any partial layout, otherwise the height
            // ratio. Example: old 640x1024, new 32x64, not partial: the height ratio 0.0625 turns
            // (320, 512) into (20, 32).
            if ((oldSize.Width > oldSize.Height) | isPartial)
            {
                return points.Resize(factorWidth);
            }
            else
            {
                return points.Resize(factorHeight);
            }

        }

        /// <summary>
        /// Returns the smallest X as a double; an empty list throws from the indexer because
        /// points[0] is read first.
        /// </summary>
        public static double GetLowestX(this PointList points)
        {
            double minX = points[0].X;

            for (int i = 1; i < points.Count; i++)
            {
                var x = points[i].X;

                if (x < minX)
                    minX = x;
            }

            return minX;
        }

        public static double GetLowestY(this PointList points)
        {
            double minY = points[0].Y;

            for (int i = 1; i < points.Count; i++)
            {
                var y = points[i].Y;

                if (y < minY)
                    minY = y;
            }

            return minY;
        }

        public static double GetHighestX(this PointList points)
        {
            double maxX = points[0].X;

            for (int i = 1; i < points.Count; i++)
            {
                var x = points[i].X;

                if (x > maxX)
                    maxX = x;
            }

            return maxX;
        }

        public static double GetHighestY(this PointList points)
        {
            double maxY = points[0].Y;

            for (int i = 1; i < points.Count; i++)
            {
                var y = points[i].Y;

                if (y > maxY)
                    maxY = y;
            }

            return maxY;
        }

        /// <summary>
        /// The offset is added to every point as given, negative values included, so (-4, 0) shifts
        /// all points four to the left; the input keeps its values because each Point is copied.
        /// </summary>
        public static PointList MoveIntoPosition(this PointList points, Point newPosition)
        {
            PointList newPoints = new PointList();

            Point newP = new Point(newPosition.X != 0 ? newPosition.X : 0, newPosition.Y != 0 ? newPosition.Y : 0);

            for (int i = 0; i < points.Count; i++)
            {
                Point curP = points[i];
                curP.X += newP.X;
                curP.Y += newP.Y;

                newPoints.Add(curP);
            }

            return newPoints;
        }

        /// <summary>
        /// Returns half the gap between maxY and the highest Y, rounded with Math.Round's default
        /// to-even rule: maxY 20 and highest 15 give 2.5, which rounds to 2.
        /// </summary>
        public static double GetYOffsetToCenter(this PointList points, double maxY)
        {
            double curYMax = points.GetHighestY();

            return Math.Round((maxY - curYMax) / 2);
        }

        public static double GetXOffsetToCenter(this PointList points, double maxX)
        {
            double curXMax = points.GetHighestX();

            return Math.Round((maxX - curXMax) / 2);
        }


    }
}
