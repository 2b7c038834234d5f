using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Controls
{
    /// <summary>
    /// An entry box for one value. Text is what the box shows while the user types; each typed
    /// text is cleaned first. When the box loses the input, the text is turned into a valid Value
    /// and the box shows that value again.
    /// </summary>
    public class ValueInputControlModel : BindableBase
    {
        private string _value;
        private string _text;
        private bool _inputActive;
        private bool _isHintVisible;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        public ValueInputControlModel(string value)
        {
            _value = value;
            _text = value;
        }

        /// <summary>
        /// The accepted value; while the box has no input, the text follows it.
        /// </summary>
        public string Value
        {
            get => _value;
            set
            {
                if (SetProperty(ref _value, value) && !InputActive)
                {
                    Text = value;
                }
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                SetProperty(ref _text, CleanInput(value, _text));
                HandleTextChange();
            }
        }

        /// <summary>
        /// True while the user types into the box.
        /// </summary>
        public bool InputActive
        {
            get => _inputActive;
            set
            {
                if (SetProperty(ref _inputActive, value))
                {
                    HandleInputActiveChange();
                }
            }
        }

        public bool IsHintVisible
        {
            get => _isHintVisible;
            set => SetProperty(ref _isHintVisible, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        protected virtual void HandleTextChange()
        {
        }

        /// <summary>
        /// Leaving the box turns the typed text into the value, falling back to the current value.
        /// </summary>
        protected virtual void HandleInputActiveChange()
        {
            if (!InputActive)
            {
                Value = ValidValueFromInput(Text, Value);
                Text = Value;
            }
        }

        /// <summary>
        /// Returns the text to keep for a typed input; the fallback is the text shown before.
        /// </summary>
        protected virtual string CleanInput(string input, string fallback)
        {
            return input ?? fallback;
        }

        /// <summary>
        /// Returns the value a finished input stands for; empty input keeps the default value.
        /// </summary>
        protected virtual string ValidValueFromInput(string value, string defaultValue)
        {
            return value?.Length > 0 ? value : defaultValue;
        }
    }
}
