/*
 * Accumulates scroll steps into an x and y offset and shifts points by it. In SendScroll, a
 * remainder of 1 from direction % 2 selects vertical. Because C# remainders keep the sign, only
 * positive odd values move y; even and negative odd values move x, by one in the sign of
 * direction. For example, 1 gives y + 1, -1 gives x - 1, and 2 gives x + 1.
 */
using System.Drawing;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    public class ScrollEvent
    {
        #region Fields

        private int xChange;
        private int yChange;

        private readonly Size _maxSize;

        #endregion

        #region Constructors

        public ScrollEvent(Size maxSize)
        {
            _maxSize = maxSize;
        }

        #endregion

        #region Methods

        public void SendScroll(int direction)
        {
            var vert = (direction%2) == 1;

            if (vert)
            {
                if (direction > 0)
                {
                    yChange ++;
                }
                else
                {
                    yChange --;
                }
            }
            else
            {
                if (direction > 0)
                {
                    xChange ++;
                }
                else
                {
                    xChange --;
                }
            }
        }

        /// <summary>
        /// The offsets are running totals of every SendScroll call, added to both coordinates.
        /// </summary>
        public Point GetNewPoint(Point oldPoint)
        {
            return new Point(oldPoint.X + xChange, oldPoint.Y + yChange);
        }

        #endregion
    }
}
