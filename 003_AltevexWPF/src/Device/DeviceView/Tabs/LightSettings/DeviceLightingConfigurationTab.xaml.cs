using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings
{
    /// <summary>
    /// The lighting tab of the device page: the device's light mode and effect, and its effects to
    /// choose from.
    /// </summary>
    public partial class DeviceLightingConfigurationTab : UserControl
    {
        public DeviceLightingConfigurationTab()
        {
            InitializeComponent();
        }
    }
}
