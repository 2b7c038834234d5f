/*
 * Code-behind for the thank-you tab view, which only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Contact
{
    /// <summary>
    /// Interaction logic for ThankYouMessageTab.xaml
    /// </summary>
    public partial class ThankYouMessageTab : UserControl
    {
        #region Constructors

        public ThankYouMessageTab()
        {
            InitializeComponent();
        }

        #endregion
    }
}
