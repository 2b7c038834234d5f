/*
 * Pulses a red ring around a center point while mute is on, and lets it fade out when mute is
 * turned off. UpdatePIDs derives the ring sizes and the center from the engine's frame geometry,
 * and Call stores the mute flag. Each Tick moves the radius along a sine curve, switching between
 * growing and shrinking half-cycles. GetColorAtPoint blends red into the underlying effect color
 * for points inside the current radius. Tick returns true only after an unmuted ring has shrunk to
 * the minimum, and at that point it resets all animation state for the next mute.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;
using Timer = Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper.Timer;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events
{
    internal class CircleMuteEvent
    {
        #region Parameters

        #region Ring

        /// <summary>
        /// Length of one half-cycle at speed 1.0. Tick divides it by fSpeed, so at 0.6 a grow or a
        /// shrink lasts about 1666.7.
        /// </summary>
        private const double _RING_TTL = 1000.0;

        #endregion

        #endregion

        #region Fields

        #region Mute

        private bool mute;

        #endregion

        #region Ring

        private int _RING_MAXIMUM_SIZE;
        private readonly int _STEPSIZE = 1;
        private readonly Color _eventColor = Color.Red;

        private Point _MIDDLE_POINT = new Point(96, 60);

        private int _RING_MINIMUM_SIZE = 2;


        private int direction = 1; //0 -> do not change; 1 -> add one each tick; -1 -> substract one each ticks
        private int iRingSize;
        /// <summary>
        /// Eased radius as a double. iRingSize holds its truncated value, which the flip checks and
        /// the color code compare against.
        /// </summary>
        private double fRingSize;
        /// <summary>
        /// Only holds off the grow-to-shrink flip; shrinking and the bottom flip are unaffected.
        /// </summary>
        private bool paused;
        #endregion

        #region Misc

        private readonly Mutex mut = new Mutex();

        private Timer timer = new Timer();

        /// <summary>
        /// Time accumulated in the current half-cycle. It is zeroed at every direction change and
        /// passed to Sinerp as a fraction of _RING_TTL / fSpeed.
        /// </summary>
        private double fPassedTimeTotal = 0;
        private bool firstDeltaTime = true;
        private bool onlyKhan = false;
        private double fSpeed = 0.6f;
        Random rng = new Random();
        #endregion

        #endregion

        #region Constructors

        public CircleMuteEvent(string[] pids)
        {
            UpdatePIDs(pids);
        }

        #endregion

        #region Methods

        public void UpdatePIDs(string[] pids)
        {
            // Worked example: a 20 x 10 frame gives 30, which is under the cap of 48, and a
            // minimum of 30 / 15 = 2 by integer division. A large frame caps at 48 with a minimum
            // of 3.
            _RING_MAXIMUM_SIZE = (int)(Math.Max(AimoFX.Engine.GetSizeOfActualFrame(pids).Width,
                                       AimoFX.Engine.GetSizeOfActualFrame(pids).Height) * 1.5f);

            _RING_MAXIMUM_SIZE = Math.Min(_RING_MAXIMUM_SIZE, 48);
            _RING_MINIMUM_SIZE = Math.Max(0, _RING_MAXIMUM_SIZE / 15);
            Console.WriteLine("_RING_MAXIMUM_SIZE: {0}, _RING_MINIMUM_SIZE: {1}",_RING_MAXIMUM_SIZE,_RING_MINIMUM_SIZE);
        
            var rect = AimoFX.Engine.GetRectOfActualFrame(pids);

            // When the set contains "307A", the center comes from the engine's point for LED 35 on
            // 12410. It falls back to the frame center when that point has a negative coordinate.
            if (pids.Contains("307A"))
            {
                _MIDDLE_POINT = AimoFX.Engine.GetLedPoint(35, 12410);

                if (_MIDDLE_POINT.X < 0 || _MIDDLE_POINT.Y < 0)
                    _MIDDLE_POINT = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            }

            else
            {
                _MIDDLE_POINT = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);

                // Only when "39D0" is the sole entry: switches GetColorAtDistance to a uniform
                // fill and sets the maximum to 10, while the minimum keeps the value computed from
                // the earlier maximum.
                if (pids.Length == 1)
                    if (pids.Contains("39D0"))
                    {
                        this.onlyKhan = true;
                        _RING_MAXIMUM_SIZE = 10;
                    }
            }

            
        }

        /// <summary>
        /// Only records the flag; Tick reads it on its next call to decide whether to keep pulsing
        /// or wind down.
        /// </summary>
        public void Call(bool mute)
        {
            this.mute = mute;
        }

        public void Pause()
        {
            mut.WaitOne();
            paused = true;
            mut.ReleaseMutex();
        }

        public void Resume()
        {
            mut.WaitOne();
            paused = false;
            mut.ReleaseMutex();
        }

        /// <summary>
        /// A newSpeed of 0 means step by 0.05 in the sign of direction, and a direction of 0 leaves
        /// the speed unchanged; any other value replaces the speed. Rounding to three places keeps
        /// float steps tidy, so 0.6f plus 0.05f becomes 0.65. Tick overwrites this speed at its
        /// next top flip.
        /// </summary>
        public void UpdateSpeed(double newSpeed = 0, int direction = 0)
        {
            if (newSpeed == 0)
            {
                if (direction > 0)
                    fSpeed += 0.05f;

                if (direction < 0)
                    fSpeed -= 0.05f;
            }
            else
            {
               fSpeed = newSpeed;
            }
            fSpeed = Math.Round(fSpeed, 3);
            Console.WriteLine("Speed updated to {0}", fSpeed);
        }

        public bool Tick()
        {

            // Top flip: a growing ring that has reached the maximum or used up its half-cycle
            // starts shrinking, unless paused. It also gets a new random speed of 0.50 to 0.79
            // from rng.Next(50, 80).
            if (iRingSize >= _RING_MAXIMUM_SIZE || fPassedTimeTotal > (_RING_TTL/fSpeed))
            {
                if (direction > 0 && !this.paused)
                {
                    direction *= -1;
                    fPassedTimeTotal = 0;
                    fSpeed = rng.Next(50, 80)/100.0;
                }
            }

            // The bottom flip happens only while mute is still on; once unmuted, the ring keeps
            // shrinking until the reset below.
            if (iRingSize <= this._RING_MINIMUM_SIZE || fPassedTimeTotal > (_RING_TTL / fSpeed))
            {
                if (direction < 0 && this.mute)
                {
                    direction *= -1;
                    fPassedTimeTotal = 0;
                }
            }

            // Turning mute off mid-growth forces the shrink half-cycle at once and restarts its
            // clock.
            if (!this.mute && direction > 0)
            {
                direction *= -1;
                fPassedTimeTotal = 0;
            }

            fPassedTimeTotal += timer.DeltaF; 

            // Worked example with minimum 2, maximum 30 and speed 0.6: after about 833 the
            // fraction is 0.5 and sin(π/4) ≈ 0.707, giving 2 + 28 × 0.707 ≈ 21.8 and an iRingSize
            // of 21.
            if (direction > 0)
                fRingSize = 
                    AnimationHelpers.Sinerp(
                        _RING_MINIMUM_SIZE,
                        _RING_MAXIMUM_SIZE,
                       fPassedTimeTotal / (_RING_TTL / fSpeed));

            else
                fRingSize = 
                    AnimationHelpers.Sinerp(
                        _RING_MAXIMUM_SIZE, 
                        _RING_MINIMUM_SIZE, 
                        fPassedTimeTotal / (_RING_TTL/fSpeed));

            iRingSize = (int) fRingSize;


            // Restores the initial field values with direction 1, so the next mute starts a fresh
            // grow from zero.
            if (!this.mute && iRingSize <= this._RING_MINIMUM_SIZE)
            {
                this.iRingSize = 0;
                this.fRingSize = 0;
                this.fPassedTimeTotal = 0;
                this.direction = 1;
                this.firstDeltaTime = true;
                return true;
            }

            return false;
        }

        public Color GetColorAtPoint(Point pt, Color effectColorAtPoint)
        {
            Color color =
               
                GetColorAtDistance(_MIDDLE_POINT.DistanceTo(pt),
                    effectColorAtPoint);
            

           return color;
        }

        private Color GetColorAtDistance(double distance, Color effectColorAtPoint)
        {
            var alpha = 0.0; //the last completed percent of the animation, value between >0<.<1>

            // Points at or beyond the current radius keep the effect color unchanged.
            if (distance < iRingSize)
            {
                if (this.onlyKhan)
                {
                    // Uniform fill scaled by how far the ring has grown. For example, radius 5 of
                    // maximum 10 gives red at alpha 127 over the effect color at 128.
                    alpha = iRingSize / (double) _RING_MAXIMUM_SIZE;


                    Color khanEffectColor = Color.FromArgb((int)(alpha * 255), _eventColor);
                    Color khanDefaultColor = Color.FromArgb(255 - (int)(alpha * 255), effectColorAtPoint);

                    return khanEffectColor.BlendByAlpha(khanDefaultColor)
                        .Saturate(saturation: 0.8f, brightness: 0f);
                }

                // With d = distance / iRingSize, the inner Coserp gives 1 − cos(dπ/2) and the
                // outer one reduces to the cosine of that value times π/2. At d = 0 the point is
                // fully red; at d = 0.5 the inner value is about 0.293 and the red weight about
                // 0.896.
                double colorAlpha = AnimationHelpers.Coserp(1, 0, Math.Min(1, AnimationHelpers.Coserp(0, 1, Math.Min(1, distance / iRingSize))));
                var effectColor = Color.FromArgb((int) (255 * colorAlpha), _eventColor);

                // Uses the same inner curve but with 1 − cos, so this weight is the complement of
                // colorAlpha (about 0.104 at d = 0.5). The two alphas add up to roughly 255.
                double colorAlphaNormal = AnimationHelpers.Coserp(0, 1, Math.Min(1, AnimationHelpers.Coserp(0, 1, Math.Min(1, distance / iRingSize))));
                var defaultColor = Color.FromArgb((int)(255 * colorAlphaNormal), effectColorAtPoint);
                return effectColor.BlendByAlpha(defaultColor)
                    .Saturate(1.0, 0.5);
            }
            return effectColorAtPoint;
            
        }

        #endregion
    }
}
