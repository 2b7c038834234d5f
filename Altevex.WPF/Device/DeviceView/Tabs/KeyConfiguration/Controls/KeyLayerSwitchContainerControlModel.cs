/*
 * Holds the bindable state for the layer switch control: whether it is shown, whether the primary
 * layer may be picked, the selected ButtonLayers value and the command run on a layer change. Each
 * setter goes through SetProperty, which raises PropertyChanged only when the stored value
 * actually differs.
 */
using Altevex.SharedCore.Entities.KeyAssignment;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls
{
    public class KeyLayerSwitchContainerControlModel : BindableBase
    {
        private bool _isVisible;
        private bool _primaryLayerAssignable;
        private ButtonLayers _keyLayerMode;
        private DelegateCommand<ButtonLayers?> _keyLayerModeChangeCommand;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty( ref _isVisible, value );
        }

        public bool PrimaryLayerAssignable
        {
            get => _primaryLayerAssignable;
            set => SetProperty( ref _primaryLayerAssignable, value );
        }

        public ButtonLayers KeyLayerMode
        {
            get => _keyLayerMode;
            set => SetProperty( ref _keyLayerMode, value );
        }

        /// <summary>
        /// The command parameter is a nullable ButtonLayers, so the command can be run with no
        /// layer given.
        /// </summary>
        public DelegateCommand<ButtonLayers?> KeyLayerModeChangeCommand
        {
            get => _keyLayerModeChangeCommand;
            set => SetProperty( ref _keyLayerModeChangeCommand, value );
        }
    }
}
