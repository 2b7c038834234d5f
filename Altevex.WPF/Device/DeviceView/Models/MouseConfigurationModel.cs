/*
 * Groups the mouse's UI settings models as plain settable properties: lift-off distance, DPI,
 * angle snapping, polling rate, debounce, standby and power saving.
 */
namespace Altevex.WPF.Device.DeviceView.Models
{
    public class MouseConfigurationModel : DeviceConfigurationUiModel
    {
        public LiftOffDistanceConfigurationModel LiftOffDistanceConfigurationModel { get; set; }

        /// <summary>
        /// This is the DpiConfigurationModel type that DpiValueInputControlModel reads for its
        /// limits, step and current level.
        /// </summary>
        public DpiConfigurationModel DpiConfigurationOptions { get; set; }

        public AngleSnappingConfigurationModel AngleSnappingConfigurationModel { get; set; }

        public PollingRateConfigurationModel PollingRateConfigurationModel { get; set; }

        public ZeroDebounceConfigurationModel ZeroDebounceConfigurationModel { get; set; }

        public AutomaticStandbyConfigurationModel AutomaticStandbyConfigurationModel { get; set; }

        public PowerSavingConfigurationModel PowerSavingConfigurationModel { get; set; }
    }
}
