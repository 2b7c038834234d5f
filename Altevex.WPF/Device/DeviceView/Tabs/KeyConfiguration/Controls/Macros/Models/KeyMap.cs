/*
 * Immutable pairing of a display label, a WPF Key and a one-byte HID code, with flags telling
 * whether the label is an icon glyph and whether the key counts as a modifier; the constructor
 * fixes all of them.
 */
using System.Windows.Input;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models
{
        public class KeyMap
        {
                public KeyMap(string label, Key key, byte hidCode, bool isIcon = false, bool isModifier = false)
                {
                        Label = label;
                        Key = key;
                        HidCode = hidCode;
                        IsIcon = isIcon;
                        IsModifier = isModifier;
                }
                public string Label { get; }
                public Key Key { get; }
                public byte HidCode { get; }
                public bool IsModifier { get; }
                public bool IsIcon { get; }
        }
}
