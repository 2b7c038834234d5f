using System;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions
{
    public static class AnimationHelpers
    {
        /// <summary>
        /// Performs a hermite interpolation between 0 and 1.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="value">Must be in range <0,1></param>
        /// <returns></returns>
        public static double Hermite(double start, double end, double value)
        {
            // Smoothstep 3t^2 - 2t^3: eases in and out, e.g. 0.5 gives 0.5 and 0.25 gives 0.156.
            return Lerp(start, end, value*value*(3.0f - 2.0f*value));
        }

        /// <summary>
        /// Performs a sinerp interpolation between 0 and 1.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="value">Must be in range <0,1></param>
        /// <returns></returns>
        public static double Sinerp(double start, double end, double value)
        {
            return Lerp(start, end, Math.Sin(value*Math.PI*0.5));
        }

        public static double SinerpPow(double start, double end, double value)
        {
            // Squaring first slows the start, e.g. 0.5 maps to sin(0.125 pi), about 0.38.
            return Lerp(start, end, Math.Sin(Math.Pow(value, 2) * Math.PI * 0.5));
        }


        public static double Coserp(double start, double end, double value)
        {
            // Eases in: slow near start, fast near end, e.g. 0.5 gives about 0.29.
            return Lerp(start, end, 1.0 - Math.Cos(value*Math.PI*0.5));
        }

        public static double Lerp(double value1, double value2, double amount)
        {
            // Not clamped, so amounts outside 0..1 extrapolate past the ends.
            return value1 + (value2 - value1) * amount;
        }
    }
}
