/*
 * Measures elapsed milliseconds from Environment.TickCount by keeping the tick of the last reading
 * in TickCount. Delta returns the time since the previous Delta read and moves that mark forward,
 * while TickAge peeks at the same interval without moving it. Initialize rearms the first-call
 * state so the next Delta returns 0.
 */
using System;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper
{
    public class Timer
    {
        private int firstCallTick;
        private bool firstCall;
        public int TickCount { get; private set; }
        /// <summary>
        /// The interval is measured from the stored TickCount without changing it, so repeated
        /// reads keep growing until Delta is read.
        /// </summary>
        public int TickAge
        {
            get
            {
                var num = Environment.TickCount;
                var num2 = SafeDifference(num, TickCount);
                return num2;
            }
        }
        /// <summary>
        /// The first read after Initialize re-stamps TickCount and returns 0. Each later read
        /// returns the milliseconds since the previous read and advances TickCount to now.
        /// </summary>
        public int Delta
        {
            get
            {
                var num = 0;
                if (firstCall)
                {
                    Initialize();

                    firstCall = false;
                    firstCallTick = Environment.TickCount;
                }
                else
                {
                    var tickCount = Environment.TickCount;
                    num = SafeDifference(tickCount, TickCount);
                    TickCount = tickCount;
                }

                return num;
            }
        }
        public float DeltaF => Delta;
        public double DeltaD => Delta;

        public Timer()
        {
            Initialize();
        }
        public void Initialize()
        {
            TickCount = Environment.TickCount;
            firstCall = true;
        }

        /// <summary>
        /// When a is below b, the counter is treated as having wrapped, e.g. a = int.MinValue + 5
        /// and b = int.MaxValue - 3 gives 5 + 3 = 8.
        /// </summary>
        public static int SafeDifference(int a, int b)
        {
            if (a >= b)
            {
                return a - b;
            }
            return a - int.MinValue + (int.MaxValue - b);
        }
    }
}
