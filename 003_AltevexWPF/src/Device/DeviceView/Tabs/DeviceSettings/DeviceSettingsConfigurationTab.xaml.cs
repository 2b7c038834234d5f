using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings
{
    /// <summary>
    /// The settings tab of the device page: the device's state and, for a mouse, its polling rate.
    /// </summary>
    public partial class DeviceSettingsConfigurationTab : UserControl
    {
        public DeviceSettingsConfigurationTab()
        {
            InitializeComponent();
        }
    }
}
