using System.Drawing;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.Models
{
    /// <summary>
    ///     Holds information about a LED
    /// </summary>
    public class DeviceLedColor
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceLedColor"/> class.
        /// </summary>
        /// <param name="led">The LED.</param>
        /// <param name="color">The color that this LED should display.</param>
        public DeviceLedColor(Led led, Color color)
        {
            // The LED is fixed for the lifetime of this object; only the color can change
            // afterwards, through SetNewColor.
            Led = led;
            Color = color;
        }

        /// <summary>
        ///     LED number
        /// </summary>
        public Led Led { get; }

        /// <summary>
        ///     Gets the desired color of this LED
        /// </summary>
        /// <value>
        ///     The LED's color.
        /// </value>
        public Color Color { get; private set; }

        /// <summary>
        ///     Sets the new color for this LED.
        /// </summary>
        /// <param name="newValue">The desired color of the new LED</param>
        public void SetNewColor(Color newValue)
        {
            Color = newValue;
        }
    }
}
