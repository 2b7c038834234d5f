using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings
{
    /// <summary>
    /// The lighting tab of the device page: the device's light mode and the lighting controls
    /// (light name, AIMO, custom colour, effects and colour presets, effect speed, intensity).
    /// </summary>
    public partial class DeviceLightingConfigurationTab : UserControl
    {
        public DeviceLightingConfigurationTab()
        {
            InitializeComponent();
        }
    }
}
