/*
 * Models one step of a macro: either a key press or release with its label, or a delay. A delay
 * keeps both a real and a static value and shows one of them as Value. Value is both the display
 * text and the input for the delay numbers, and ShowRealDelay and ShowStaticDelay switch which
 * delay it shows.
 */
using System.Windows.Input;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Enums;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models
{
    public class MacroRecord
    {
        private string _value;

        private bool _isStaticDelay;

        public MacroRecord(string value, bool isKeyUp, Key key, bool isIcon = false, bool isModifier = false, RecordType recordType = RecordType.Key)
        {
            Value = value;
            IsKeyUp = isKeyUp;
            Key = key;
            IsModifier = isModifier;
            RecordType = recordType;
            IsIcon = isIcon;
        }

        /// <summary>
        /// Delay constructor. Value is set before _isStaticDelay, so the
        /// setter first writes the chosen number into RealDelay. StaticDelay and RealDelay are then
        /// set explicitly afterwards, which overwrites that write.
        /// </summary>
        public MacroRecord(int realDelay, int staticDelay, bool isStaticDelay, RecordType recordType = RecordType.Delay)
        {
            Value = (isStaticDelay ? staticDelay : realDelay).ToString();
            StaticDelay = staticDelay;
            RealDelay = realDelay;
            _isStaticDelay = isStaticDelay;
            RecordType = recordType;
        }

        public Key Key { get; set; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                // Text that is not a number, such as the key label "A", parses to 0, so key
                // records end up with RealDelay 0.
                int.TryParse(value, out var val);
                if (_isStaticDelay)
                {
                    StaticDelay = val;
                    return;
                }

                RealDelay = val;
            }
        }

        public bool IsIcon { get; set; }
        
        public bool IsKeyUp { get; }
        
        public bool HideArrow { get; set; }

        public int StaticDelay { get; set; }
        
        public int RealDelay { get; private set; }

        public RecordType RecordType { get; }

        public bool IsModifier { get; }

        public void ShowRealDelay()
        {
            if (RecordType != RecordType.Delay)
                return;
            // The flag is switched before Value is set so that the setter writes back into
            // RealDelay; in the other order it would copy the real delay into StaticDelay.
            _isStaticDelay = false;
            Value = RealDelay.ToString();
        }

        public void ShowStaticDelay()
        {
            // Non-delay records ignore both calls, so their label stays untouched.
            if (RecordType != RecordType.Delay)
                return;
            _isStaticDelay = true;
            Value = StaticDelay.ToString();
        }
    }
}
