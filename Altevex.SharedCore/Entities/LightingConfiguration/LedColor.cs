using System.Drawing;

namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// The colour of one LED, numbered from 0 in the order of the device's LEDs.
    /// </summary>
    public class LedColor
    {
        public LedColor(int number, Color color)
        {
            Number = number;
            Color = color;
        }

        public int Number { get; }

        public Color Color { get; }
    }
}
