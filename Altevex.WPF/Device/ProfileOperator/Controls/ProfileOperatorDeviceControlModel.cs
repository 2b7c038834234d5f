/*
 * Bindable holder for a device name shown in a profile-operator control; setting a new value
 * notifies the view.
 */
using Prism.Mvvm;

namespace Altevex.WPF.Device.ProfileOperator.Controls
{
    public class ProfileOperatorDeviceControlModel : BindableBase
    {
        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }
    }
}
