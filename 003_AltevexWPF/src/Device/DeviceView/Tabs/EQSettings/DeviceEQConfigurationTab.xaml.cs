using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings
{
    /// <summary>
    /// The equalizer tab of the device page: the equalizer switch and one slider per band; a band
    /// is written to the headset when its slider is let go.
    /// </summary>
    public partial class DeviceEQConfigurationTab : UserControl
    {
        public DeviceEQConfigurationTab()
        {
            InitializeComponent();
        }

        private void OnBandDragCompleted(object sender, DragCompletedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as EQBandSliderControlModel)?.RequestEqConfigurationChange();
        }
    }
}
