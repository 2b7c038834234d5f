/*
 * Colour helpers for lighting effects, built around GetColorFromHsv, which turns a hue fraction, a
 * saturation and a lightness-like value into an opaque RGB Color. AllColorsInList spreads evenly
 * spaced hues around the colour wheel at full saturation and 0.5. Saturate re-encodes an existing
 * colour's hue with a clamped saturation and either a new brightness or the colour's own.
 * BlendByAlpha mixes two colours by adding each one's channels scaled by its own alpha.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions
{
    public static class ColorExtensions
    {
        public static List<Color> AllColorsInList(int listSize)
        {
            var list = new Color[listSize];
            // For listSize 4 the step is 0.25, giving hues of 0, 90, 180 and 270 degrees; a
            // listSize of 0 yields an empty list.
            float hueStep = 1f / listSize;
            for (int i = 0; i < list.Length; i++)
            {
                // With s 1 and v 0.5, fMax is 1 and fMin is 0, so every entry is a fully saturated
                // pure hue; index 0, for example, is (255, 0, 0).
                list[i] = GetColorFromHsv(i * hueStep, 1, 0.5);
            }

            return list.ToList();
        }

        public static Color Saturate(this Color col, double saturationFactor = 1, double newVal = 0)
        {
            float h = col.GetHue() / 360.0f;
            // The lower bound of 0.01 keeps the colour out of the zero-saturation grey branch and
            // survives the two-decimal rounding in GetColorFromHsv.
            saturationFactor = Math.Clamp(saturationFactor, 0.01, 1);
            // A newVal of zero or less keeps the colour's own GetBrightness value.
            return GetColorFromHsv(h, saturationFactor,
                newVal <= 0 ? col.GetBrightness() : newVal);
        }
        public static Color BlendByAlpha(this Color foregroundColor, Color backgroundColor)
        {
            // The result is opaque and each channel is truncated. A channel sum stays within 0–255
            // only when the two alphas add up to at most 255, because Color.FromArgb rejects
            // larger values.
            var r = foregroundColor.R * (foregroundColor.A / 255.0) + backgroundColor.R * (backgroundColor.A / 255.0);
            var g = foregroundColor.G * (foregroundColor.A / 255.0) + backgroundColor.G * (backgroundColor.A / 255.0);
            var b = foregroundColor.B * (foregroundColor.A / 255.0) + backgroundColor.B * (backgroundColor.A / 255.0);
            return Color.FromArgb((int)r, (int)g, (int)b);
        }

        public static Color GetColorFromHsv(double h, double s, double v)
        {
            //SMall rounding for precision
            h = h * 360;
            double hue = h;
            double saturation = s;
            double brightness = v;
            // Rounding to two decimals lets values just outside the range, such as 1.000001, pass
            // the checks below.
            hue = (float) Math.Round(hue, 2);
            saturation = (float) Math.Round(saturation, 2);
            brightness = (float) Math.Round(brightness, 2);

            if (0 > hue || 360 < hue)
                throw new ArgumentOutOfRangeException("hue", hue, "Value must be within a range of 0 - 360.");
            if (0 > saturation || 1 < saturation)
                throw new ArgumentOutOfRangeException("saturation", saturation, "Value must be within a range of 0 - 1.");
            if (0 > brightness || 1 < brightness)
                throw new ArgumentOutOfRangeException("brightness", brightness, "Value must be within a range of 0 - 1.");

            if (0 == saturation)
            {
                return Color.FromArgb((int)(brightness * 255),
                    (int)(brightness * 255), (int)(brightness * 255));
            }

            double fMax, fMid, fMin;
            // These are the HSL maximum and minimum channel levels, with brightness treated as
            // lightness. The spread between them is widest at 0.5 and shrinks toward black or
            // white.
            if (0.5 < brightness)
            {
                fMax = brightness - (brightness * saturation) + saturation;
                fMin = brightness + (brightness * saturation) - saturation;
            }
            else
            {
                fMax = brightness + (brightness * saturation);
                fMin = brightness - (brightness * saturation);
            }

            // A hue of exactly 360 gives sextant 6, which falls to the default case and maps like
            // 0, that is, red.
            var iSextant = Convert.ToInt32(Math.Floor(hue / 60f));
            if (300 <= hue)
            {
                hue -= 360;
            }

            hue /= 60;
            // Sextants 1–2 subtract 2 and sextants 3–4 subtract 4, while sextant 0 and the shifted
            // sextant 5 subtract 0. This leaves hue as an offset in -1..1 from the nearest
            // primary; 90 degrees, for example, becomes 1.5 - 2 = -0.5.
            hue -= 2 * Convert.ToSingle(Math.Floor(((iSextant + 1f) % 6f) / 2f));
            if (iSextant % 2 == 0)
            {
                fMid = hue * (fMax - fMin) + fMin;
            }
            else
            {
                // Continuing the 90-degree example, fMid = 0 - (-0.5) × 1 = 0.5. Convert.ToInt32
                // rounds 127.5 to 128, so case 1 returns (128, 255, 0).
                fMid = fMin - hue * (fMax - fMin);
            }

            var iMax = Convert.ToInt32(fMax * 255);
            var iMid = Convert.ToInt32(fMid * 255);
            var iMin = Convert.ToInt32(fMin * 255);

            // Each sextant fixes which channel gets the max, mid and min level; sextants 0 and 6
            // share the default case.
            switch (iSextant)
            {
                case 1:
                    return Color.FromArgb(iMid, iMax, iMin);
                case 2:
                    return Color.FromArgb(iMin, iMax, iMid);
                case 3:
                    return Color.FromArgb(iMin, iMid, iMax);
                case 4:
                    return Color.FromArgb(iMid, iMin, iMax);
                case 5:
                    return Color.FromArgb(iMax, iMin, iMid);
                default:
                    return Color.FromArgb(iMax, iMid, iMin);
            }
        }
    }
}
