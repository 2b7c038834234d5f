/*
 * Geometry helpers for point layouts: the Euclidean distance between two points, and scaling a
 * point list by a factor taken from the longer side of an outline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions
{
    public static class PointExtensions
    {
        public static double DistanceTo(this Point from, Point to)
        {
            return Math.Sqrt(Math.Pow(from.X - to.X, 2) + Math.Pow(from.Y - to.Y, 2));
        }

        public static List<Point> FitIntoFrame(this List<Point> points, Size originalOutline, Size desiredOutline)
        {
            // The factor comes from the width when the original is wider than it is tall,
            // otherwise from the height. Fitting 200×100 into 100×80 gives 0.5.
            var widthFactor = (double) desiredOutline.Width / (double) originalOutline.Width;
            var heightFactor = (double) desiredOutline.Height / (double) originalOutline.Height;
            if (originalOutline.Width > originalOutline.Height)
                return points.Resize(widthFactor);

            return points.Resize(heightFactor);
        }

        private static List<Point> Resize(this List<Point> points, double factor)
        {
            var newPoints = new List<Point>();
            // A factor above 1 is inverted, so points only shrink or stay the same size; a factor
            // of 2 becomes 0.5.
            if (factor > 1)
                factor = 1.0 / factor;
            for (var i = 0; i < points.Count; i++)
            {
                // The int cast truncates toward zero, so 7 × 0.5 gives 3.
                var newP = new Point((int) (points[i].X * factor), (int) (points[i].Y * factor));
                newPoints.Add(newP);
            }

            return newPoints;
        }
    }
}
