using System;
using MediaColor = System.Windows.Media.Color;
using DrawingColor = System.Drawing.Color;

namespace Altevex.Controls.AltevexColors.Utils
{
    /// <summary>
    /// Colour helpers shared by the views.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// HSL lightness of a colour, from 0 (black) to 1 (white): the mean of its largest and
        /// smallest channel. Alpha is ignored.
        /// </summary>
        public static float GetLightness(MediaColor color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            return (max + min) / (2f * 255f);
        }

        /// <summary>
        /// Converts a System.Drawing colour to the WPF colour with the same alpha and channels.
        /// </summary>
        public static MediaColor DrawingColorToMediaColor(DrawingColor color)
        {
            return MediaColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
