using System.Collections.Generic;
using System.IO;
using System.Linq;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.DeviceConfig.Models
{
    /// <summary>
    /// A device's image folder with its display data; the image paths of a view are the layer
    /// names of its display data as PNG files in that folder.
    /// </summary>
    public class DeviceImages
    {
        public DeviceImages(string assetsPath, IEnumerable<DisplayData> displayData)
        {
            AssetsPath = assetsPath;
            DisplayData = displayData ?? new List<DisplayData>();
        }

        public string AssetsPath { get; }
        public IEnumerable<DisplayData> DisplayData { get; }

        /// <summary>
        /// Path of the key assignment background of the view with the given identifier, e.g. "Main";
        /// null when the view or its layer is missing.
        /// </summary>
        public string KeyAssignmentBackground(string identifier) => LayerPath(identifier, d => d.KeyAssignmentLayer);

        /// <summary>
        /// Path of the wireframe image of the view with the given identifier; null when missing.
        /// </summary>
        public string Wireframe(string identifier) => LayerPath(identifier, d => d.WireframeLayer);

        private string LayerPath(string identifier, System.Func<DisplayData, string> layer)
        {
            var layerName = DisplayData.FirstOrDefault(d => d.Identifier == identifier) is { } view ? layer(view) : null;
            return string.IsNullOrEmpty(layerName) ? null : Path.Combine(AssetsPath ?? string.Empty, layerName + ".png");
        }
    }
}
