/*
 * Code-behind for the update-required step view, whose constructor does nothing beyond calling
 * InitializeComponent to load the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    /// <summary>
    /// Interaction logic for UpdateOverviewUpdateRequiredStep.xaml
    /// </summary>
    public partial class UpdateOverviewUpdateRequiredStep : UserControl
    {
        public UpdateOverviewUpdateRequiredStep()
        {
            InitializeComponent();
        }
    }
}
