/*
 * Draws a blue disk at an LED position that grows in when Call receives a nonzero speed and
 * shrinks away when it receives 0. Call sets the direction, restarts the phase clock and moves the
 * center to the given LED. Tick accumulates elapsed time and maps it through a Hermite curve to a
 * diameter, returning true once a shrink reaches zero. GetColorAtPoint fades the blue over the
 * effect color with a cosine falloff inside that size.
 */
using System;
using System.Drawing;
using System.Linq;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    internal class EasyShiftEventBouncy
    {
        #region Parameters

        #region Circle

        /// <summary>
        /// 25 when "2CF2" is the only entry; otherwise the larger frame dimension.
        /// </summary>
        private int _CIRCLE_MAXIMUM_SIZE;

        /// <summary>
        /// Both phases reach their end value after 500 of accumulated DeltaF and then hold there,
        /// because the fraction is clamped at 1.
        /// </summary>
        private const int _TTL_INCREASING = 500; // milliSeconds since last Call()!! 
        private const int _TTL_DECREASING = 500; // milliSeconds since last Call()!! 

        #endregion

        #region Colors

        private readonly Color _EVENT_COLOR = Color.FromArgb(50, 162, 219);

        #endregion

        #endregion

        #region Fields

        #region Circle

        private int iDiameter = 0;

        /// <summary>
        /// Time since the last Call; every Call resets it, so each new phase starts from its
        /// beginning.
        /// </summary>
        private float fPassedTimeTotal = 0;
        private int iDirection = 1;

        private Point ptEasyShiftPosition = new Point(-1, -1);

        #endregion

        #region Misc

        private Timer tickTimer = new Timer();

        /// <summary>
        /// Lets the timer be initialized only on the first grow call of a cycle; Tick sets the flag
        /// again after a finished shrink.
        /// </summary>
        private bool first = true;

        #endregion

        #endregion

        #region Constructors

        public EasyShiftEventBouncy(string[] pids)
        {
            UpdatePIDs(pids);
        }

        #endregion

        #region Methods

        public void UpdatePIDs(string[] pids)
        {
            _CIRCLE_MAXIMUM_SIZE = (pids.Length == 1 && pids.Contains("2CF2"))
                ? 25
                : Math.Max(AimoFX.Engine.GetSizeOfActualFrame(pids).Width,
                    AimoFX.Engine.GetSizeOfActualFrame(pids).Height);
        }

        public void Call(int ledNum, int pid, byte speed)
        {
            if (speed > 0)
            {
                if (this.first)
                {
                    this.first = false;
                    tickTimer.Initialize();
                }

                // Repeated grow calls restart the curve at 0, so the disk drops back to zero size
                // and eases in again.
                iDirection = 1;
                fPassedTimeTotal = 0;
            }
            else
            {

                iDirection = -1;
                fPassedTimeTotal = 0;
            }

            // Updated on every call, so the disk follows the latest LED.
            ptEasyShiftPosition = AimoFX.Engine.GetLedPoint(ledNum, pid);
        }

        public bool Tick()
        {
            fPassedTimeTotal += this.tickTimer.DeltaF;

            if (iDirection > 0)
            {
                // Worked example with maximum 25: at 250 the fraction is 0.5, the curve gives 0.5
                // × 0.5 × 2 = 0.5, and the diameter is 12 after truncation.
                iDiameter =
                    (int)
                        AnimationHelpers.Hermite(0, _CIRCLE_MAXIMUM_SIZE,
                            Math.Min(1, fPassedTimeTotal / (_TTL_INCREASING)));
            }
            else
            {
                iDiameter =
                    (int)
                        AnimationHelpers.Hermite(_CIRCLE_MAXIMUM_SIZE, 0,
                            Math.Min(1, fPassedTimeTotal / _TTL_DECREASING));

                // Only a shrink can end the event; a completed grow holds full size while Tick
                // keeps returning false.
                if (iDiameter <= 0)
                {
                    fPassedTimeTotal = 0;
                    this.first = true;
                    return true;
                }
            }

            return false;
        }

        public Color GetColorAtPoint(Point pt, Color effectColorAtPoint)
        {
            Color color = GetColorAtDistance(ptEasyShiftPosition.DistanceTo(pt), effectColorAtPoint);

            return color;
        }

        private Color GetColorAtDistance(double distance, Color effectColorAtPoint)
        {
            float alpha = 0;

            // The diameter is used as the falloff radius. At 0 no point is colored and the
            // division is never reached.
            if (distance < iDiameter)
            {
                alpha = (float)Math.Cos(distance / iDiameter * (Math.PI / 2));

                var effectColor = Color.FromArgb((int)(255 * alpha), _EVENT_COLOR);
                var defaultColor = Color.FromArgb(255 - (int)(255 * alpha), effectColorAtPoint);

                return effectColor.BlendByAlpha(defaultColor)
                    .Saturate(saturation: 0.5f, brightness: 0);
            }

            return effectColorAtPoint;
        }

        #endregion
    }
}
