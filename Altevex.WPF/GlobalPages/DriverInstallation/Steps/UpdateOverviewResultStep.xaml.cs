/*
 * Code-behind for the result step view; its constructor only loads the layout declared in XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    /// <summary>
    /// Interaction logic for UpdateOverviewResultStep.xaml
    /// </summary>
    public partial class UpdateOverviewResultStep : UserControl
    {
        public UpdateOverviewResultStep()
        {
            InitializeComponent();
        }
    }
}
