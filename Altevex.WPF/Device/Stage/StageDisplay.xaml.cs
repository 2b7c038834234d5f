using System.Windows;
using System.Windows.Controls;
using Altevex.WPF.Abstractions;

namespace Altevex.WPF.Device.Stage
{
    /// <summary>
    /// The stage over the 3D device carousel: the focused device and the Aimo scene. The devices
    /// are first loaded once the view has been loaded.
    /// </summary>
    public partial class StageDisplay : UserControl
    {
        public StageDisplay()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is IOnLoadedAware onLoadedAware)
            {
                await onLoadedAware.OnViewLoaded();
            }
        }
    }
}
