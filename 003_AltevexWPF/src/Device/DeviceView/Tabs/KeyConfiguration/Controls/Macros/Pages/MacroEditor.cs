using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages
{
    /// <summary>
    /// Interaction logic for MacroEditor.xaml
    /// </summary>
    public partial class MacroEditor : UserControl
    {
        public MacroEditor()
        {
            // Loads MacroEditor.xaml; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
