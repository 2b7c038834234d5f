/*
 * Loads the XAML-defined view for the preparing step of the update overview and adds no logic of
 * its own.
 */
using System.Windows.Controls;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    /// <summary>
    /// Interaction logic for UpdateOverviewPreparingStep.xaml
    /// </summary>
    public partial class UpdateOverviewPreparingStep : UserControl
    {
        public UpdateOverviewPreparingStep()
        {
            InitializeComponent();
        }
    }
}
