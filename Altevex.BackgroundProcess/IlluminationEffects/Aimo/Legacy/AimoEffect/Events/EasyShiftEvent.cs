/*
 * Shows a red disk around an LED position while Call keeps being invoked. Call records the
 * position on its first invocation and restarts the timer on every invocation. Tick grows the
 * radius while the timer is fresh and shrinks it twice as fast once it goes stale, returning true
 * when the radius reaches zero. GetColorAtPoint fades the red over the effect color with a cosine
 * falloff.
 */
using System;
using System.Drawing;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    public class EasyShiftEvent
    {
        #region Parameters

        #region Ring
        /// <summary>
        /// The constructor replaces this with the larger frame dimension.
        /// </summary>
        private readonly int ringMaxSize = 110;
        private int _RING_INCREASE = 1;
        #endregion

        #region Colors
        private readonly Color _OLD_COLOR = Color.FromArgb(101, 195, 247);
        private readonly Color _NEW_COLOR = Color.FromArgb(50, 162, 219);
        #endregion

        #region Misc
        private const int _TIME_TO_START_RETREATING = 50; // in milliseconds
        #endregion

        #endregion

        #region Fields
        #region Ring
        private int ringSize = 0;
        /// <summary>
        /// (-1, -1) marks an unset position; only the first Call sets it, and later calls keep it.
        /// </summary>
        private Point easyShiftPosition = new Point(-1,-1);
        private Color eventColor;
        #endregion

        #region Misc
        private Timer timer = new Timer();
        #endregion
        #endregion

        #region Constructors

        public EasyShiftEvent(string[] pids)
        {
            this.eventColor = Color.Red;
            this.ringMaxSize = Math.Max(AimoFX.Engine.GetSizeOfActualFrame(pids).Width,
                                       AimoFX.Engine.GetSizeOfActualFrame(pids).Height);
            // Worked example: maximum 60 gives a step of 6, so growth takes 10 ticks and the
            // shrink, at 12 per tick, takes 5. The step never drops below 1.
            this._RING_INCREASE = Math.Max(1, ringMaxSize/10);
        }

        #endregion

        #region Methods

        public void Call(int ledNum, int pid)
        {
            if (this.easyShiftPosition.Equals(new Point(-1, -1)))
            {
                this.easyShiftPosition = AimoFX.Engine.GetLedPoint(ledNum, pid);
            }
            this.timer.Initialize();
        }

        public bool Tick()
        {
            var returnValue = false;
            var deltaTime = this.timer.Delta;
            // The disk grows only while timer.Delta is at most 50 since the last Initialize. Tick
            // keeps returning true on each call while the radius stays at 0.
            if (deltaTime > _TIME_TO_START_RETREATING)
            {
                ringSize -= (_RING_INCREASE*2);
                if (ringSize <= 0)
                {
                    ringSize = 0;
                    returnValue = true;
                }
            }
            else
            {
                ringSize = Math.Min(ringSize + _RING_INCREASE, ringMaxSize);
            }
            
            return returnValue;
        }

        public Color GetColorAtPoint(Point pt, Color effectColorAtPoint)
        {
            var color = 
                this.GetColorAtDistance(
                /*current value*/
                easyShiftPosition.DistanceTo(pt), 
                //default color = color from given effect
                effectColorAtPoint);
            return color;
        }

        private Color GetColorAtDistance(double distance, Color effectColorAtPoint)
        {
            var colorAlpha = 0f;

            // A zero radius excludes every point, so the division below never sees zero.
            if (distance < ringSize)
            {
                // A point at half the radius gets cos(π/4) ≈ 0.707, which is red at alpha 180 over
                // the effect color at 75.
                colorAlpha = (float)Math.Cos(distance / ringSize * (Math.PI / 2));

                var effectColor = Color.FromArgb((int)(255 * colorAlpha), eventColor);
                var defaultColor = Color.FromArgb(255 - (int)(255 * colorAlpha), effectColorAtPoint);

                return effectColor.BlendByAlpha(defaultColor)
                    .Saturate(saturation: 0.5f, brightness: 0);
            }

            return effectColorAtPoint;
        }


        #endregion
    }
}
