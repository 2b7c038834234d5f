using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.AimoCatalogue
{
    /// <summary>
    /// Interaction logic for AimoCataloguePage.xaml
    /// </summary>
    public partial class AimoCataloguePage : UserControl
    {
        /// <summary>
        /// View only; the scene and the back command come from AimoCataloguePageViewModel.
        /// </summary>
        public AimoCataloguePage()
        {
            InitializeComponent();
        }
    }
}
