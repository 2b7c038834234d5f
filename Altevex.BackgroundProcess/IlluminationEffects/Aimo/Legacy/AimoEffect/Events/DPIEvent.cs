/*
 * Shows DPI changes as rings around the frame center. A DPI increase adds a ring that expands
 * outward from the center, and a decrease adds one that contracts inward from the edge. Call
 * appends a ring under the mutex, and Tick moves every ring's radius two units in its direction,
 * removing rings that leave the range. GetColorAtPoint colors the band just inside whichever ring
 * gives each point the smallest signed gap. Tick returns true when it finds the list empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    internal class DpiEvent
    {
        #region Parameters

        #region Ring

        /// <summary>
        /// Width of the colored band inside a ring's edge; points farther than this from the chosen
        /// ring keep the effect color.
        /// </summary>
        private const int _RINGWIDTH = 12;// px
        #endregion

        #region Misc

        private const int _INCREMENT_STEP = 2;
        
        private const int _INACTIVE_TICK_MAXIMUM = 20;

        #endregion

        #endregion

        #region Fields

        #region Ring

        private List<DpiRing> rings;

        private int ringId;
        private Point _MIDDLE_POINT = new Point(96, 60);
        /// <summary>
        /// The constructor and UpdatePIDs replace this with the larger frame dimension. Up rings
        /// stop once they pass it, and down rings start at it.
        /// </summary>
        private int ringMaxSize = 30;

        #endregion

        #region Misc

        private readonly Mutex mut = new Mutex();

        #endregion

        #endregion

        #region Constructors

        public DpiEvent(string[] pids)
        {
            rings = new List<DpiRing>();
            var rect = AimoFX.Engine.GetRectOfActualFrame(pids);
            ringMaxSize = Math.Max(rect.Width, rect.Height);
            _MIDDLE_POINT = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        #endregion

        #region Methods

        public void UpdatePIDs(string[] pids)
        {
            var rect = AimoFX.Engine.GetRectOfActualFrame(pids);
            ringMaxSize = Math.Max(rect.Width, rect.Height);
            _MIDDLE_POINT = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        public void Call(Color ringColor, bool dpiUp)
        {
            if (dpiUp)
            {
                Console.WriteLine("Adding up ring");
                mut.WaitOne();
                rings.Add(new DpiRing(ringId, 1, ringColor,true, 1));
                mut.ReleaseMutex();
            }
            else
            {
                Console.WriteLine("Adding down ring");
                mut.WaitOne();
                rings.Add(new DpiRing(ringId, ringMaxSize, ringColor,true, -1));
                mut.ReleaseMutex();
            }
            // Ids rise by one per call and are stored on the ring.
            ringId++;
        }

        public bool Tick()
        {
            var value = false;
            if (rings.Count == 0 || rings == null)
                return true;
            // Walks backwards so that removing the current ring does not shift rings still to be
            // visited.
            for (var i = rings.Count - 1; i >= 0; i--)
            {
                try
                {
                    var ring = rings[i];
                    Console.WriteLine("ring[{0}].Size: {1}, active: {2}, direction: {3}", rings.Count, ring.Size,
                        ring.IsActive, ring.Direction);
                    // Worked example with ringMaxSize 60: an up ring goes 1, 3, … 61 and is
                    // dropped on its 30th tick. A down ring goes 58, 56, … 0 and is also dropped
                    // on its 30th tick.
                    ring.Size += _INCREMENT_STEP * ring.Direction;

                    if (ring.Size > ringMaxSize
                        || ring.Size <= 0)
                    {
                        ring.IsActive = false;
                    }

                    if (!ring.IsActive)
                    {
                        mut.WaitOne();
                        try
                        {
                            rings.Remove(ring);
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("removing failed");
                        }
                        mut.ReleaseMutex();
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    return true;
                }
            }
            // After the last ring is removed, this tick still returns false; the empty check
            // returns true on the next call.
            return value;
        }

        public Color GetColorAtPoint(Point pt, Color effectColorAtPoint)
        {
           var distance = _MIDDLE_POINT.DistanceTo(pt);

            //Ringparameter abarbeiten
            var middleIndex = -1;

            // Starts from the point's distance to the center, so a ring is chosen only when its
            // signed gap is smaller. middleIndex stays -1 if no ring's gap is smaller.
            for (var i = 0; i < rings.Count; i++)
            {
                var tmpDistance = rings[i].DistanceToRing(pt, _MIDDLE_POINT);
                if (tmpDistance < distance)
                {
                    distance = tmpDistance;
                    middleIndex = i;
                }
            }

          
            var color = this.GetColorAtDistance(distance, effectColorAtPoint, middleIndex);

            return color;
        }

        public Color GetColorAtDistance(double distance, Color effectColorAtPoint, int idx)
        {
            // -1 does not exist a ring to display
            if (idx == -1 || distance > _RINGWIDTH)
            {
                return effectColorAtPoint;
            }

            Color ringColor = rings[idx].RingColor;

            float alpha = 1;

            // Both branches reduce to cos(distance × π/24) for distances from 0 to 12, because the
            // 12 in the second branch adds a multiple of 2π. Distance 5 gives about 0.793 and 12
            // gives 0; exactly 6 takes neither branch and keeps 1.
            if (distance > 6)
            {
                alpha = (float)Math.Cos((distance / 12.0f) * (Math.PI / 2));
            }
            else if (distance < 6)
            {
                alpha = (float) Math.Cos((12-(distance/ 12.0f)) * (Math.PI / 2));
            }

            // InactiveTick divides the band strength; DpiRing's constructor sets it to 1.
            alpha /= rings[idx].InactiveTick;

            var effectColor = Color.FromArgb((int)(255 * alpha), ringColor);
            var defaultColor = Color.FromArgb(255 - (int)(255 * alpha), effectColorAtPoint);

            return effectColor.BlendByAlpha(defaultColor)
                .Saturate(saturation: 0.5f, brightness: 0);
        }

        #endregion
    }
}
