using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration
{
    /// <summary>
    /// The key assignment tab of the device page: the device's keys with their assignments, the
    /// assignable functions and the macro commands.
    /// </summary>
    public partial class DeviceKeysConfigurationTab : UserControl
    {
        public DeviceKeysConfigurationTab()
        {
            InitializeComponent();
        }
    }
}
