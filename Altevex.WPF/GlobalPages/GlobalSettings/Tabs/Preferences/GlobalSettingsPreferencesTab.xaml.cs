using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Preferences
{
    /// <summary>
    /// The preferences tab of the global settings.
    /// </summary>
    public partial class GlobalSettingsPreferencesTab : UserControl
    {
        public GlobalSettingsPreferencesTab()
        {
            InitializeComponent();
        }
    }
}
