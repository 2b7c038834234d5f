using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// One setting on a settings page: its configuration, whether its value reads as on, the
    /// command its button runs with the edited configuration, its info box and its button and
    /// picker state. A change of State is reported to the container.
    /// </summary>
    public class SettingModel<T> : BindableBase, ISettingStateAwareModel
    {
        private T _configuration;
        private bool _valueStateActive;
        private DelegateCommand<object> _buttonCommand;
        private InfoBoxModel _infoBoxContent;
        private SettingState _state;
        private ValuePickerControlState _valuePickerState;

        public T Configuration
        {
            get => _configuration;
            set => SetProperty(ref _configuration, value);
        }

        public bool ValueStateActive
        {
            get => _valueStateActive;
            set => SetProperty(ref _valueStateActive, value);
        }

        public DelegateCommand<object> ButtonCommand
        {
            get => _buttonCommand;
            set => SetProperty(ref _buttonCommand, value);
        }

        public InfoBoxModel InfoBoxContent
        {
            get => _infoBoxContent;
            set => SetProperty(ref _infoBoxContent, value);
        }

        public SettingState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value))
                {
                    OnSettingStateChanged?.Execute(this);
                }
            }
        }

        public ValuePickerControlState ValuePickerState
        {
            get => _valuePickerState;
            set => SetProperty(ref _valuePickerState, value);
        }

        public DelegateCommand<ISettingStateAwareModel> OnSettingStateChanged { get; set; }
    }
}
