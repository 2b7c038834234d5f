using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting
{
    /// <summary>
    /// The area the dial is dragged in; each drag reports the angle it turned the dial by.
    /// </summary>
    public class DpiDragableAreaControlModel : BindableBase
    {
        /// <summary>
        /// Hidden, disabled placeholder without a command.
        /// </summary>
        public static readonly DpiDragableAreaControlModel Invalid = new DpiDragableAreaControlModel(null)
        {
            IsVisible = false,
            IsEnabled = false
        };

        public DpiDragableAreaControlModel(DelegateCommand<double?> draggedByDegreesCommand)
        {
            DraggedByDegreesCommand = draggedByDegreesCommand;
        }

        public DelegateCommand<double?> DraggedByDegreesCommand { get; }

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;
    }
}
