/*
 * Backs a DPI text box. Keystrokes are limited to at most five ASCII digits, and a committed value
 * is rounded to the nearest DPI step and clamped to the configured range. When editing ends, the
 * change goes to a handler as a difference from the current DPI. Without a configuration, the
 * limits fall back to 50 through 16000 with a step of 50.
 */
using Altevex.WPF.Device.DeviceView.Controls;
using System.Linq;
using System.Text.RegularExpressions;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class DpiValueInputControlModel : ValueInputControlModel
    {
        /// <summary>
        /// Receives the signed change, new value minus current value, not the new DPI itself; going
        /// from 800 to 1200 passes 400.
        /// </summary>
        public delegate void OnDpiValueChanged(int dpiAmount);

        public int CurrentDpiValueX { get => _currentDpiValueX; 
            set { 
                SetProperty(ref _currentDpiValueX, value);
                Value = value.ToString();
            }
        }

        private static Regex SingleCharacterInputRegex = new Regex("[0-9]");

        public static DpiValueInputControlModel Invalid = new DpiValueInputControlModel(null, null) { 
            IsEnabled = false, 
            IsVisible = false 
        };

        private OnDpiValueChanged _dpiValueChanged;

        private int _minDpi;
        private int _maxDpi;
        private int _dpiStep;

        private int _currentDpiValueX;

        public DpiValueInputControlModel(DpiConfigurationModel dpiConfigurationModel, OnDpiValueChanged dpiValueChangedHandler) 
            : base("")
        {
            _minDpi = dpiConfigurationModel?.MinValue ?? 50;
            _maxDpi = dpiConfigurationModel?.MaxValue ?? 16000;
            _dpiStep = dpiConfigurationModel?.DpiStep ?? 50;
            _dpiValueChanged = dpiValueChangedHandler;

            // Takes the X value of the first level flagged IsCurrent, or 0 when the configuration,
            // its levels or such a level is missing.
            CurrentDpiValueX = dpiConfigurationModel?.Levels?.Where(level => level.IsCurrent)?.FirstOrDefault()?.ValueX ?? 0;
        }

        public void UpdateConfiguratiom(DpiConfigurationModel dpiConfigurationModel)
        {
            CurrentDpiValueX = dpiConfigurationModel?.Levels?.Where(level => level.IsCurrent)?.FirstOrDefault()?.ValueX ?? 0;
        }

        protected override void HandleTextChange()
        {
            base.HandleTextChange();

            IsHintVisible = Text.Length == 0;
        }

        protected override void HandleInputActiveChange()
        {
            base.HandleInputActiveChange();

            if (!InputActive)
            {
                // Runs only when editing ends; CurrentDpiValueX is not touched here, so it still
                // holds the old value for the difference.
                int newDpiValue = int.Parse(Value);

                int oldDpiValue = CurrentDpiValueX;

                _dpiValueChanged?.Invoke(newDpiValue - oldDpiValue);
            }
        }

        protected override string CleanInput(string input, string fallback)
        {
            var result = input;

            if(input is null)
            {
                result = fallback;
            }
            else if(input.Length > 0)
            {
                // Each match is one digit, so the counts agree only when every character is 0-9:
                // "12a" gives 2 matches for 3 characters and returns the fallback, as does any
                // input of six or more digits.
                if(SingleCharacterInputRegex.Matches(input).Count != input.Length)
                {
                    return fallback;
                }
                else if(input.Length > 5)
                {
                    return fallback;
                }
            }

            return result;
        }

        protected override string ValidValueFromInput(string value, string defaultValue)
        {
            if (!(value?.Length > 0))
                return defaultValue;

            var intValue = int.Parse(value);

            // Rounds to the nearest step, with halves going up: for step 50, 1234 has remainder 34
            // (0.68) and becomes 1250, 1220 has 20 (0.4) and becomes 1200, and 1225 becomes 1250.
            if (intValue % _dpiStep != 0)
            {
                var remainder = intValue % _dpiStep;

                if ((double)remainder / _dpiStep >= 0.5)
                    intValue += _dpiStep - remainder;
                else
                    intValue -= remainder;
            }

            // Clamping comes after rounding, so the bounds always win: 99999 rounds to 100000 and
            // is cut to 16000 under the fallback maximum, while 0 rises to the minimum.
            if (intValue < _minDpi)
                intValue = _minDpi;
            else if (intValue > _maxDpi)
                intValue = _maxDpi;

            return intValue.ToString();
        }
    }
}
