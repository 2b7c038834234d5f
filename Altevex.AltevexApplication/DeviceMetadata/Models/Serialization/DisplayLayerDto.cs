namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    using System.Collections.Generic;

    /// <summary>
    /// A data transfer object representing one image layer of a Altevex UI display
    /// </summary>
    public class DisplayLayerDto
    {
        /// <summary>
        /// Gets or sets LED position ID (for key light displays)
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets LED picture x-position in pixels
        /// </summary>
        public int PosX { get; set; }

        /// <summary>
        /// Gets or sets LED picture y-position in pixels
        /// </summary>
        public int PosY { get; set; }

        /// <summary>
        /// Gets or sets a collection of strings containing pairs of image names and file paths
        /// </summary>
        public Dictionary<string, string> Images { get; set; } = new ();

        /// <summary>
        /// Gets or sets a list of points defining the connector lines between buttons and LEDs.
        /// </summary>
        public List<int> ConnectorLinePoints { get; set; }

        /// <summary>
        /// Create a new layer DTO that has the information necessary to be displayed.
        /// </summary>
        /// <param name="id">Identifier for the layer</param>
        /// <param name="layerName">Name of the layer</param>
        /// <param name="posX">X position to display the image in</param>
        /// <param name="posY">Y position to display the image in</param>
        /// <param name="connectorLinePoints">Connector line points, if any</param>
        /// <returns>Display layer DTO with the given configuration</returns>
        public static DisplayLayerDto NewGenericLayer(
            int id, string layerName, int posX, int posY, List<int> connectorLinePoints = null)
        {
            // Images always holds exactly one entry, keyed "name", which maps to the layer name
            // rather than to a file path. ConnectorLinePoints stays null when no points are
            // passed, so callers must check for null before reading it.
            return new ()
            {
                Id = id,
                PosX = posX,
                PosY = posY,
                Images = new ()
                {
                    { "name", layerName },
                },
                ConnectorLinePoints = connectorLinePoints,
            };
        }
    }
}
