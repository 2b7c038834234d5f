/*
 * Holds a keyboard layout's overall width and height, a DefaultKeyInformation object and the key
 * definitions.
 */
using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard
{
    /// <summary>Model representing static definition of a keyboard layout.</summary>
    public class KeyboardLayout
    {
        /// <summary>
        /// Keys keeps the caller's sequence without copying, and every property stays settable
        /// after construction, so the layout can change under anyone holding it.
        /// </summary>
        public KeyboardLayout(int width, int height, DefaultKeyInformation defaultKeyInformation, IEnumerable<KeyboardKey> keys)
        {
            Width = width;
            Height = height;
            DefaultKeyInformation = defaultKeyInformation;
            Keys = keys;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public DefaultKeyInformation DefaultKeyInformation { get; set; }
        public IEnumerable<KeyboardKey> Keys { get; set; }
    }
}
