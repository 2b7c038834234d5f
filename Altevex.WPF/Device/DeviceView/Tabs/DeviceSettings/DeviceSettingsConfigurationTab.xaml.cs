using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Altevex.WPF.Device.DeviceView.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings
{
    /// <summary>
    /// The settings tab of the device page: the device's state and its family's settings, for a
    /// mouse with its DPI wheel; the info and settings boxes its settings open.
    /// </summary>
    public partial class DeviceSettingsConfigurationTab : UserControl
    {
        public DeviceSettingsConfigurationTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dragging turns the wheel by the degrees the slider moved.
        /// </summary>
        private void OnDpiWheelDragged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ((sender as FrameworkElement)?.DataContext as DpiDragableAreaControlModel)?.DraggedByDegreesCommand?.Execute(e.NewValue - e.OldValue);
        }

        /// <summary>
        /// The value box takes input while it has the focus; leaving it turns the typed text into the value.
        /// </summary>
        private void OnValueInputFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ValueInputControlModel input)
            {
                input.InputActive = e.NewFocus == sender;
            }
        }
    }
}
