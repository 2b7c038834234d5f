using System.Windows;

namespace Altevex.WPF.Shell
{
    /// <summary>
    /// The shell: the regions App and the navigation fill. The 3D device view lies under the main
    /// pages, and the overlays over them.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
