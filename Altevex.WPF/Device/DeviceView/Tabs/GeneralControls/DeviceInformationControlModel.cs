using Altevex.SharedCore.Entities.Serialization;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// The device name shown at the top of a device configuration tab.
    /// </summary>
    public class DeviceInformationControlModel : BindableBase
    {
        private DeviceName _deviceName;

        public DeviceInformationControlModel(DeviceName deviceName)
        {
            _deviceName = deviceName;
        }

        public DeviceName DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }
    }
}
