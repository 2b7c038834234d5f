using System;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// The equalizer's on/off switch; switching it hands the wanted state to the toggle action.
    /// </summary>
    public class EQHeaderControlModel : BindableBase
    {
        private readonly Action<bool> _toggleEqualizerState;
        private bool _isActive;

        public EQHeaderControlModel(bool isActive, Action<bool> toggleEqualizerState)
        {
            _isActive = isActive;
            _toggleEqualizerState = toggleEqualizerState;
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (SetProperty(ref _isActive, value))
                {
                    _toggleEqualizerState?.Invoke(value);
                }
            }
        }
    }
}
