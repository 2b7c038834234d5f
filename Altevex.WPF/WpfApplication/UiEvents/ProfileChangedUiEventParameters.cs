using Altevex.WPF.Device.DeviceView.Models;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// The device configuration after a profile change, and whether a hardware or a software
    /// profile changed.
    /// </summary>
    public class ProfileChangedUiEventParameters
    {
        public ProfileChangedUiEventParameters(DeviceConfigurationUiModel deviceConfigurationModel, DeviceProfileType profileType)
        {
            DeviceConfigurationModel = deviceConfigurationModel;
            ProfileType = profileType;
        }

        public DeviceConfigurationUiModel DeviceConfigurationModel { get; }

        public DeviceProfileType ProfileType { get; }
    }
}
