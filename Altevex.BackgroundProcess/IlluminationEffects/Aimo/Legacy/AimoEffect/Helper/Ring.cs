using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper
{
    /// <summary>
    /// Sorted by diameter, so the smallest rings come first.
    /// </summary>
    public class Ring : IComparable<Ring>
    {
        private Point position;
        private double radius;
        private double diameter;

        DateTime lastCallTime;

        double fTimeAlive;
        /// <summary>
        /// Private Number indicating the age in milliseconds of the ripple.
        /// </summary>
        public double TimeAlive { get => fTimeAlive; set { fTimeAlive = value; } }

        /// <summary>
        /// Gets and sets the X-Y Coordinates at which the Ripple's center will spawn.
        /// </summary>
        public Point Position { get => position; set { position = value; } }

        /// <summary>
        /// Gets the Radius of the Ripple.
        /// </summary>
        public double Radius
        { get { return diameter / 2; } private set { } }

        /// <summary>
        /// Gets and Sets the Diameter of the Ripple, which directly impacts the Radius too.
        /// </summary>
        public double Diameter
        {
            get { return diameter; }
            set
            {
                diameter = value;
                radius = value / 2;
            }
        }
        /// <summary>
        /// Gets and Sets the date and time of the most recent animation frame.
        /// </summary>
        public DateTime LastCallTime { get => lastCallTime; set { lastCallTime = value; } }

        float sizeFactor;
        public float SizeFactor { get => sizeFactor; set { sizeFactor = value; } }

        /// <summary>
        /// Creates a ripple object with the center at 0,0.
        /// </summary>
        public Ring()
        {
            Position = new Point(0, 0);
            Diameter = 0;
            LastCallTime = DateTime.Now;
        }
        /// <summary>
        /// Creates a ripple with the center at the specified position.
        /// </summary>
        /// <param name="position">The X-Y Coordinates of the center of the ripple.</param>
        /// <param name="diameter">The diameter of the ripple.</param>
        public Ring(Point position, int diameter)
        {
            Position = position;
            Diameter = diameter;
            LastCallTime = DateTime.Now;
        }

        /// <summary>
        /// Method necessary for the ripple to be sortable by distance.
        /// The farthest("largest") ripples are at the end of the list. 
        /// </summary>
        /// <param name="other">The Ripple being compared.</param>
        /// <returns>(-1) if the other ring is bigger.<br>
        /// (0) if the other ring is the same.</br><br>
        /// (1) if the other ring is smaller.</br>
        ///</returns>
        int IComparable<Ring>.CompareTo(Ring other)
        {
            if (other.Diameter > Diameter)
            {
                return -1;
            }
            else if (other.Diameter == Diameter)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Call this method every tick to keep track of age
        /// </summary>
        public void Tick()
        {
            // Age is accumulated from wall-clock time, so the first Tick counts the time since
            // construction.
            double deltaTime = (DateTime.Now - (LastCallTime)).TotalMilliseconds;
            TimeAlive += (deltaTime);
            LastCallTime = DateTime.Now;
        }
    }

    /// <summary>
    /// This class exists purely to allow us to Sort a List of ripples on the default property we've assigned to them.
    /// </summary>
    public class RingList : List<Ring>
    {
        /// <summary>
        /// Custom implementation of the Contains method, based on ripple position.
        /// </summary>
        /// <param name="item">The ripple to compare.</param>
        /// <returns>true if the list already contains a ripple in this position, false otherwise.</returns>
        public bool ContainsByPosition(Ring item)
        {
            foreach (Ring ripple in this)
            {
                if (ripple.Position == item.Position)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Custom implentation of the Contains method, based only on position.
        /// </summary>
        /// <param name="position">The Position to check against.</param>
        /// <returns>true if there is a ripple at the provided positon, false otherwise</returns>
        public bool ContainsByPosition(Point position)
        {
            foreach (Ring ripple in this)
            {
                if (ripple.Position == position)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the ripple that is currently at the provided position in this list if such a ripple currenntly exists in this list.
        /// </summary>
        /// <param name="position">Position to find ripple of.</param>
        /// <returns>Null if no ripple with the provided currently exists in this list, the ripple itself if it exists..</returns>
        public Ring GetRingByPosition(Point position)
        {
            foreach (Ring ripple in this)
            {
                if (ripple.Position == position)
                    return ripple;
            }
            return null;
        }
    }
}
