using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Altevex.Controls.Molecules.TabNav;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration
{
    /// <summary>
    /// The key assignment tab of the device page: the device's keys with their assignments, the
    /// assignable functions and the macro commands. A function or macro is dragged (its
    /// AssignableKeyModel is the drag data) onto a keyboard key or onto a button's info element.
    /// </summary>
    public partial class DeviceKeysConfigurationTab : UserControl
    {
        public DeviceKeysConfigurationTab()
        {
            InitializeComponent();
        }

        private DeviceKeysConfigurationTabViewModel ViewModel => DataContext as DeviceKeysConfigurationTabViewModel;

        /// <summary>
        /// The keyboard keys take the labels and state of the current layer once the tab is shown.
        /// </summary>
        private void Tab_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel?.DeviceKeyAssignmentContainerControlModel != null)
                ViewModel.UpdateKeyboardKeyLayerMode();
        }

        private void KeyLayer_NavItemChanged(object sender, NavItemChangedEventArgs e)
        {
            ViewModel?.KeyLayerTabNavItemChanged();
        }

        /// <summary>
        /// A drag tells the view model when it starts, and whether it ended on a drop target or was
        /// cancelled (nothing took the drop).
        /// </summary>
        private void AssignableKey_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || ViewModel?.KeysContainerControlModel is not { } keys ||
                sender is not FrameworkElement { DataContext: AssignableKeyModel { KeyAssignment: not null } key } element)
                return;

            keys.StartedDraggingItem?.Execute(key);
            if (DragDrop.DoDragDrop(element, key, DragDropEffects.Copy) == DragDropEffects.None)
                keys.CanceledDraggingItem?.Execute();
            else
                keys.DroppedDraggedItem?.Execute(key);
        }

        private void InfoElement_Drop(object sender, DragEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: ConnectorLineInfoElementModel infoElement })
                ViewModel?.DeviceKeyAssignmentContainerControlModel.ConnectorLinesContainerModel.DropOnInfoElementCommand?.Execute(
                    new ConnectorLineInfoElementDropModel { Data = e.Data.GetData(typeof(AssignableKeyModel)), InfoElement = infoElement });
        }
    }
}
