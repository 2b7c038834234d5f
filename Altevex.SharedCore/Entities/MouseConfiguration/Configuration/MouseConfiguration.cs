namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// A mouse's current settings as read from the device, with what the mouse can do.
    /// </summary>
    public class MouseConfiguration : IDeviceSpecificConfiguration
    {
        public DpiSetting SensorDpi { get; set; }

        public LiftOffDistanceConfiguration LiftOffDistance { get; set; }

        public AngleSnappingConfiguration AngleSnappingConfiguration { get; set; }

        public PollingRateConfiguration PollingRateConfiguration { get; set; }

        public ZeroDebounceConfiguration ZeroDebounceConfiguration { get; set; }

        public MouseAutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }

        public MousePowerSavingConfiguration PowerSavingConfiguration { get; set; }

        public StaticMouseInformation MouseInformation { get; set; }
    }
}
