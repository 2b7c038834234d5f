namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    using System.Collections.Generic;

    /// <summary>
    /// Data needed to provide a DeviceDisplay
    /// </summary>
    public class GenericDisplayData
    {
        /// <summary>
        /// Gets or sets the identifier for this display. (This is used as a key later, e.g. Main, WheelHint)
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the path to the base layer file
        /// </summary>
        public string BaseLayer { get; set; }

        /// <summary>
        /// Gets or sets the path to the onwheelLayer file
        /// </summary>
        public string OnWheelLayer { get; set; }

        /// <summary>
        /// Gets or sets the width of the display in Pixel
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the display in Pixel
        /// </summary>
        public int? Height { get; set; }

        /// <summary>
        /// Gets or sets the keyAssignment layer file
        /// </summary>
        public string KeyAssignmentLayer { get; set; }

        /// <summary>
        /// Gets or sets the wireframe layer file
        /// </summary>
        public string WireframeLayer { get; set; }

        /// <summary>
        /// Gets or sets the monichrome device layer file
        /// </summary>
        public string MonochromeDeviceLayer { get; set; }

        /// <summary>
        /// Gets or sets the path to the main spritesheet to be used
        /// </summary>
        public SpriteSheetData SpriteSheet { get; set; }

        /// <summary>
        /// Gets or sets collection of display layers containing the images for LEDs, etc.
        /// </summary>
        public List<DisplayLayerDto> LedLayers { get; set; } = new ();

        /// <summary>
        /// Gets or sets collection of display layers containing the images for buttons, wheels, etc.
        /// </summary>
        public List<DisplayLayerDto> ButtonLayers { get; set; } = new ();
    }
}
