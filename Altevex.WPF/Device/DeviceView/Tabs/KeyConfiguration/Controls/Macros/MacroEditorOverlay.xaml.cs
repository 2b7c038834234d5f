using System.Windows;
using System.Windows.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros
{
    /// <summary>
    /// The macro overlay: back, the tabs of its pages and the region they are shown in. The page
    /// asked for is shown once the view has been loaded.
    /// </summary>
    public partial class MacroEditorOverlay : UserControl
    {
        public MacroEditorOverlay()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MacroEditorOverlayViewModel)?.LoadedCommand?.Execute();
        }
    }
}
