/*
 * Groups the data for a device information panel: the device name, a nested BatteryControlModel
 * and a stage-position string. Replacing BatteryControl notifies the view, while changes inside
 * that battery model are reported by the battery model itself.
 */
using Altevex.SharedCore.Entities.Serialization;
using Prism.Mvvm;

namespace Altevex.WPF.Device.Stage.Controls
{
    public class DeviceInformationControlModel : BindableBase
    {
        private DeviceName _deviceName;
        public DeviceName DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        private BatteryControlModel _batteryControl;
        public BatteryControlModel BatteryControl
        {
            get => _batteryControl;
            set => SetProperty(ref _batteryControl, value);
        }

        private string _deviceNameStagePosition;
        public string DeviceNameStagePosition
        {
            get => _deviceNameStagePosition;
            set => SetProperty(ref _deviceNameStagePosition, value);
        }
    }
}
