/*
 * Holds one DPI ring's state for DpiEvent. The id, color and step direction are fixed, while the
 * size, active flag and alpha divisor can change. DistanceToRing measures a point against the
 * ring's edge.
 */
using System.Drawing;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    public class DpiRing
    {
        /*
         * Circles:
         * INT: circleid
         * INT: circlesize
         *
         * BOOL: isactive
         * INT: direction
         */

        private readonly int id;
        /// <summary>
        /// Multiplier for DpiEvent's size step: 1 grows the ring, -1 shrinks it.
        /// </summary>
        private readonly int direction;
        private readonly Color ringColor;

        private int size;
        private bool isActive;
        /// <summary>
        /// Divisor applied to the ring's alpha, starting at 1.
        /// </summary>
        private int inactiveTick;

        public int Direction => direction;

        public int Id => id;

        public Color RingColor => ringColor;

        public int Size
        {
            get => size;
            set => size = value;
        }

        public bool IsActive
        {
            get => isActive;
            set => isActive = value;
        }

        public int InactiveTick
        {
            get { return this.inactiveTick; }
            set { this.inactiveTick = value; }
        }

        public DpiRing(int id, int size, Color ringColor, bool isActive, int direction)
        {
            InactiveTick = 1;
		    this.id = id;
		    this.Size = size;
		    this.ringColor = ringColor;
		    this.IsActive = isActive;
		    this.direction = direction;
	    }

        /// <summary>
        /// Signed result: positive inside the radius, negative outside. For example, size 20 and a
        /// point 15 from the center give 5.
        /// </summary>
        public double DistanceToRing(Point pt, Point middlePoint)
        {
            return Size - pt.DistanceTo(middlePoint);
        }
    }
}
