/*
 * Gathers every mouse setting into one object that can be handled through the
 * IDeviceSpecificConfiguration abstraction. Each feature lives in its own small model, so the
 * on/off features, lift-off level, polling rate and DPI can each be read or replaced on their own.
 * The class only stores references: it makes no copies and runs no validation. Every property
 * stays null until a caller assigns it, so readers must check for null.
 */
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.QueryDevices;

namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration
{
    public class MouseConfiguration : IDeviceSpecificConfiguration
    {
        /// <summary>
        /// Gets or sets the sensor dpi.
        /// </summary>
        /// <value>The sensor DPI.</value>
        public DpiSetting SensorDpi { get; set; }

        /// <summary>
        /// Gets or sets the lift of distance.
        /// </summary>
        /// <value>The lift of distance.</value>
        public LiftOffDistanceConfiguration LiftOffDistance { get; set; }

        /// <summary>
        /// Gets or sets the angle snapping configuration.
        /// </summary>
        /// <value>The angle snapping configuration.</value>
        public AngleSnappingConfiguration AngleSnappingConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the polling rate configuration.
        /// </summary>
        /// <value>The polling rate.</value>
        public PollingRateConfiguration PollingRateConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the zero debounce configuration.
        /// </summary>
        /// <value>The zero debounce.</value>
        public ZeroDebounceConfiguration ZeroDebounceConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the automatic standby configuration.
        /// </summary>
        /// <value>The automatic standby.</value>
        public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the power saving.
        /// </summary>
        /// <value>The power saving.</value>
        public PowerSavingConfiguration PowerSavingConfiguration { get; set; }

        /// <summary>
        /// Unlike the properties above, this one is not a setting model; like them, it is null
        /// until assigned.
        /// </summary>
        public StaticMouseInformation MouseInformation { get; set; }

    }
}
