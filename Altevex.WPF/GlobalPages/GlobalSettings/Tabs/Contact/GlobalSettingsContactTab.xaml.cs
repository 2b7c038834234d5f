/*
 * Code-behind for the contact tab view, which only loads its XAML. The behaviour lives in its view
 * model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Contact
{
    /// <summary>
    /// Interaction logic for GlobalSettingsContactTab.xaml
    /// </summary>
    public partial class GlobalSettingsContactTab : UserControl
    {
        #region Constructors

        public GlobalSettingsContactTab()
        {
            InitializeComponent();
        }

        #endregion
    }
}
