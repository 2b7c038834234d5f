using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Help
{
    /// <summary>
    /// The help tab of the global settings.
    /// </summary>
    public partial class GlobalSettingsHelpTab : UserControl
    {
        public GlobalSettingsHelpTab()
        {
            InitializeComponent();
        }
    }
}
