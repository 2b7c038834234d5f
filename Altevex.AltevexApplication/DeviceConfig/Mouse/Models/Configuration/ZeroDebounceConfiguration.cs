/*
 * Holds one on/off flag for zero debounce on a mouse, with no other state or behaviour attached.
 */
namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration
{
    public class ZeroDebounceConfiguration
    {
        /// <summary>
        /// Gets or sets a value indicating whether [active].
        /// </summary>
        /// <value><c>true</c> if [active]; otherwise, <c>false</c>.</value>
        public bool Active { get; set; }
    }
}
