/*
 * Holds the current polling rate together with an array of rates offered as choices, all as plain
 * integers.
 */
namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration
{
    public class PollingRateConfiguration
    {
        /// <summary>
        /// Gets or sets the polling rate.
        /// </summary>
        /// <value>The polling rate.</value>
        public int Rate { get; set; }

        public int[] AvailableRates { get; set; }
    }
}
