/*
 * Holds the equalizer tooltip's position, visibility and current value for binding, along with a
 * formatted decibel text derived from that value.
 */
using Prism.Mvvm;
using System.Windows;

namespace Altevex.WPF.Device.DeviceView.Tabs.EQSettings.Controls
{
    public class EQTooltipContainerControlModel : BindableBase
    {
        private Point _position;

        public Point Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        private bool _visible;

        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        private double _value;

        public double Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value);
                // DisplayValue is computed from _value, so it gets its own notification whenever
                // Value is set.
                RaisePropertyChanged(nameof(DisplayValue));
            }
        }

        /// <summary>
        /// Positive values get an explicit plus sign. For example, 3.5 gives "+03.5dB", -2 gives
        /// "-02dB" and 0 gives "00dB".
        /// </summary>
        public string DisplayValue => _value > 0 ? $"+{_value:00.#}dB" : $"{_value:00.#}dB";
    }
}
