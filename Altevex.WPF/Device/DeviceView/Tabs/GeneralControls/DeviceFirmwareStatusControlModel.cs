/*
 * Holds a device's firmware version and update state for binding. Both are read once, when the
 * model is built, from the configuration's firmware information; later changes come only through
 * the setters.
 */
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// The device's firmware version and update state as the settings page shows them.
    /// </summary>
    public class DeviceFirmwareStatusControlModel : BindableBase
    {
        private string _currentFirmwareVersion;
#pragma warning disable CS0618 // The firmware state of the device configuration is still this enum.
        private DeviceFirmwareState _firmwareState;

        public DeviceFirmwareStatusControlModel(DeviceConfigurationUiModel config)
        {
            _currentFirmwareVersion = config.FirmwareInformation?.CurrentFirmwareVersion;
            // Without firmware information the version stays null and the state falls back to
            // Unknown.
            _firmwareState = config.FirmwareInformation?.FirmwareState ?? DeviceFirmwareState.Unknown;
        }

        public DeviceFirmwareState FirmwareState
        {
            get => _firmwareState;
            // SetProperty notifies the view only when the new value differs from the stored one.
            set => SetProperty(ref _firmwareState, value);
        }
#pragma warning restore CS0618

        public string CurrentFirmwareVersion
        {
            get => _currentFirmwareVersion;
            set => SetProperty(ref _currentFirmwareVersion, value);
        }
    }
}
