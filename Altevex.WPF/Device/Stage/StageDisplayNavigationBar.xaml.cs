using System.Windows.Controls;

namespace Altevex.WPF.Device.Stage
{
    /// <summary>
    /// The navigation bar of the stage.
    /// </summary>
    public partial class StageDisplayNavigationBar : UserControl
    {
        public StageDisplayNavigationBar()
        {
            InitializeComponent();
        }
    }
}
