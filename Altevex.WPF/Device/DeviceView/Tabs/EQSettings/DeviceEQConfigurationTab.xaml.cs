using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings
{
    /// <summary>
    /// The equalizer tab of the device page: the equalizer switch and one slider per band; a band
    /// is written to the headset when its slider is let go. Likewise the bass and treble boost
    /// levels; their boxes switch the boosts off and on.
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

        /// <summary>
        /// The boost's level commands read the slider's value (percent) from the event's original source.
        /// </summary>
        private void OnBassBoostLevelDragCompleted(object sender, DragCompletedEventArgs e)
        {
            Boost(sender)?.BassBoostLevelChangedCommand.Execute(new RoutedEventArgs(e.RoutedEvent, ((Slider)sender).Value));
        }

        private void OnTrebleBoostLevelDragCompleted(object sender, DragCompletedEventArgs e)
        {
            Boost(sender)?.TrebleBoostLevelChangedCommand.Execute(new RoutedEventArgs(e.RoutedEvent, ((Slider)sender).Value));
        }

        /// <summary>
        /// The box is bound to the boost's disabled flag, so after a click it tells which way it was switched.
        /// </summary>
        private void OnBassBoostClick(object sender, RoutedEventArgs e)
        {
            var boost = Boost(sender);
            (boost?.IsBassBoostDisabled == true ? boost.BassBoostUncheckedCommand : boost?.BassBoostCheckedCommand)?.Execute();
        }

        private void OnTrebleBoostClick(object sender, RoutedEventArgs e)
        {
            var boost = Boost(sender);
            (boost?.IsTrebleBoostDisabled == true ? boost.TrebleBoostUncheckedCommand : boost?.TrebleBoostCheckedCommand)?.Execute();
        }

        private static EQBassTrebleBoostControlModel Boost(object sender) =>
            (sender as FrameworkElement)?.DataContext as EQBassTrebleBoostControlModel;
    }
}
