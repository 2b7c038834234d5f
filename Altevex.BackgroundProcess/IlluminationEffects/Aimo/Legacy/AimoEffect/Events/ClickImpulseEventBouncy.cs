/*
 * Draws ripples at clicked LED positions. SendClick adds a ring at a new position, or refreshes
 * the existing ring at that position. Each Tick grows, holds or shrinks every ring according to
 * the time since that ring was last called, and removes rings whose diameter falls to zero.
 * GetColorAtPoint rotates the seed color's hue by 180 degrees and blends it over the effect color,
 * weighted by the strongest single-ring influence at that point. Tick returns true once no rings
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    public class ClickImpulseEventBouncy
    {
        #region Parameters

        #region General
        private readonly int _TTL = 1000; // milliSeconds since last Call()!!
        #endregion

        #region Circle

        /// <summary>
        /// UpdatePIDs replaces this with 1.5 times the larger frame dimension, e.g. 60 for a 40 x
        /// 20 frame.
        /// </summary>
        private int _MAXIMUM_CIRCLE_SIZE = 110;

        /// <summary>
        /// Divisor in the falloff of GetColorAtPoint: a larger value makes each ring's glow weaker
        /// at a given distance.
        /// </summary>
        private double _THRESH = 10; //DO NOT TOUCH THIS VALUE IF YOU DON'T KNOW WHAT YOU'RE DOING!!
        private bool mouseOnly;

        /// <summary>
        /// Per-tick change of a ring's SizeFactor. At 0.035 a ring needs 29 ticks to grow from 0 to
        /// 1, and at 0.03 it needs 34 ticks to shrink back.
        /// </summary>
        private float _CIRCLE_INCREMENT_STEP = 0.035f;
        private float _CIRCLE_DECREMENT_STEP = 0.03f;
        /// <summary>
        /// Age windows measured from a ring's LastCallTime: under 30 it grows, from 30 to 400 it
        /// holds its size, and beyond 400 it shrinks.
        /// </summary>
        private const int _TIME_TO_START_RETREATING = 400; // in milliseconds
        private const int _TIME_TO_START_GROWING = 30;


        #endregion
        #endregion

        #region Fields
        /// <summary>
        /// Shared by all rings and recomputed for each ring inside Tick.
        /// </summary>
        private int direction; //1 = increasing; 0 = fixed; -1 = decreasing
        private readonly Mutex mut = new Mutex();

        private RingList rings;
        #endregion

        #region Constructors

        public ClickImpulseEventBouncy(string[] pids)
        {
            rings = new RingList();
            UpdatePIDs(pids);
        }

        #endregion

        #region Methods

        public void UpdatePIDs(string[] pids)
        {
            var size = AimoFX.Engine.GetSizeOfActualFrame(pids);
            
            mouseOnly = false;

            _MAXIMUM_CIRCLE_SIZE = (int)(Math.Max(size.Width, size.Height) * 1.5);

            if (this.mouseOnly)
            {
                _THRESH = 1;
                _CIRCLE_INCREMENT_STEP = 0.01f;
                _CIRCLE_DECREMENT_STEP = 0.015f;
            }
            else
            {
                _THRESH = 10;
                _CIRCLE_INCREMENT_STEP = 0.035f;
                _CIRCLE_DECREMENT_STEP = 0.03f;
            }

            
            // Existing rings are dropped because their positions came from the previous device
            // set.
            rings.Clear();
        }

        public void SendClick(int ledNum, int pid)
        {
            var pt = AimoFX.Engine.GetLedPoint(ledNum, pid);
            // Rings are keyed by position, so repeated clicks on one LED reuse a single ring
            // instead of stacking new ones.
            if (!rings.ContainsByPosition(pt))
            {
                mut.WaitOne();
                rings.Add(new Ring(pt, 0));
                mut.ReleaseMutex();
            }
            else
            {
                var ring = rings.GetRingByPosition(pt);
                ring.Tick();
            }
        }

        public bool Tick()
        {
            if (rings.Count <= 0)
                return true; //no visible ring

            for (var i = 0; i < rings.Count; i++)
            {
                var r = rings[i];

                // Wall-clock age, so the growth windows hold regardless of how often Tick runs.
                var timeDiff = DateTime.Now.Subtract(r.LastCallTime).TotalMilliseconds;
                if (timeDiff > _TIME_TO_START_RETREATING)
                {
                    direction = -1;
                }
                else if (timeDiff < _TIME_TO_START_GROWING)
                {
                    direction = 1;
                }
                else
                {
                    direction = 0;
                }

                if (direction > 0)
                {
                    // SizeFactor stays within 0 to 1.
                    r.SizeFactor = Math.Min(r.SizeFactor + (this._CIRCLE_INCREMENT_STEP), 1);
                }
                else if (direction < 0)
                {
                    r.SizeFactor = Math.Max(r.SizeFactor - (this._CIRCLE_DECREMENT_STEP), 0);
                }

                // Worked example: SizeFactor 0.5 with maximum 60 gives sin(π/4) × 60 ≈ 42.4. The
                // diameter reaches 0 only when SizeFactor does.
                r.Diameter = AnimationHelpers.Sinerp(0, this._MAXIMUM_CIRCLE_SIZE, r.SizeFactor);
                
                if (r.Diameter <= 0)
                {
                    r.Diameter = 0;
                    mut.WaitOne();
                    rings.Remove(r);
                    mut.ReleaseMutex();
                    if (rings.Count <= 0)
                        //no visible rings; return true (so while. loop breaks properly)
                        return true;
                }
            }

            return false;
        }
        


        public Color GetColorAtPoint(Point pt, Color effectColorAtPt, Color seedColor)
        {

            Color color = seedColor;

            // Turns the hue half-way round, e.g. 30 becomes 210, then passes it to GetColorFromHsv
            // as a fraction from 0 to 1.
            float hue = ((color.GetHue() + 180) % 360);
            float sat = color.GetSaturation();
            float bri = color.GetBrightness();

            color = ColorExtensions.GetColorFromHsv(hue / 360f, sat, bri);


            float alpha = 0;
            float _tempAlpha;

            for (var z = 0; z < rings.Count; z++)
            {
                var ring = rings[z];

                if (ring == null)
                    continue;

                if (this.mouseOnly)
                {
                    var dist = Math.Max(ring.Position.DistanceTo(pt), 0.1);

                    double alphaper = 0;
                    if (dist < 1)
                    {
                        alphaper = ring.Diameter / dist / (_THRESH * 20);
                    }
                    else
                    {
                        alphaper = ring.Diameter / dist / (_THRESH * 0.5);
                    }
                    var _tempAlpha2 = Math.Min(alphaper, 1);

                    _tempAlpha = alpha;
                    alpha = (float) Math.Max(_tempAlpha2, _tempAlpha);
                }
                else
                {
                    // Distance is floored at 0.1 so the division below never divides by zero.
                    var dist = Math.Max(ring.Position.DistanceTo(pt), 0.1);

                    double alphaper = 0;
                    if (dist < 1)
                    {
                        // Within one unit of a ring's center the divisor is ten times larger. With
                        // diameter 42, distance 5 gives 42 / 5 / 10 = 0.84, and distance 0.5 gives
                        // 42 / 0.5 / 100 = 0.84 as well; values above 1 are clamped.
                        alphaper = ring.Diameter / dist / (_THRESH*10);
                    }
                    else
                    {
                        alphaper = ring.Diameter / dist / (_THRESH);
                    }
                    var _tempAlpha2 = Math.Min(alphaper, 1);

                    _tempAlpha = alpha;
                    // Takes the maximum rather than a sum, so overlapping ripples never exceed
                    // full strength.
                    alpha = (float) Math.Max(_tempAlpha2, _tempAlpha);
                }
            }
            // Eases alpha as sin(alpha² × π/2), so 0.84 gives sin(0.706 × π/2) ≈ 0.895.
            var _relAlpha = AnimationHelpers.SinerpPow(0, 1, alpha);

            // The two weights add up to 255, so the result is a cross-fade between the rotated
            // seed color and the effect color.
            var newColor = Color.FromArgb((int)(255 * _relAlpha), color);
            var newColor2 = Color.FromArgb(255 - (int)(255 * _relAlpha), effectColorAtPt);

            return newColor.BlendByAlpha(newColor2)
                .Saturate(saturation: 0.5f, brightness: 0);
        }

        #endregion
    }
}
