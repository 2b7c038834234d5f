using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView
{
    /// <summary>
    /// The device page: the device's name and the region its configuration tabs are shown in.
    /// </summary>
    public partial class DeviceConfigurationPage : UserControl
    {
        public DeviceConfigurationPage()
        {
            InitializeComponent();
        }
    }
}
