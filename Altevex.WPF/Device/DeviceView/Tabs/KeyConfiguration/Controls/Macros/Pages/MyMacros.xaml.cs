using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages
{
    /// <summary>
    /// The user's macros: the list, and new, duplicate and delete.
    /// </summary>
    public partial class MyMacros : UserControl
    {
        public MyMacros()
        {
            InitializeComponent();
        }
    }
}
