using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView
{
    /// <summary>
    /// The navigation bar of the device page: back, the configuration tabs and the profiles.
    /// </summary>
    public partial class DeviceConfigurationNavigationBar : UserControl
    {
        public DeviceConfigurationNavigationBar()
        {
            InitializeComponent();
        }
    }
}
