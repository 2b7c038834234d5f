using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings
{
    /// <summary>
    /// The global settings overlay: its tabs and the region they are shown in.
    /// </summary>
    public partial class GlobalSettingsPage : UserControl
    {
        public GlobalSettingsPage()
        {
            InitializeComponent();
        }
    }
}
