using System;

namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// Matches the USB HID modifier byte, one bit per key; for example LCtrl | LShift is 0x03.
    /// </summary>
    [Flags]
    public enum Modifiers
    {
        None = 0x00,
        LCtrl = 0x01,
        LShift = 0x02,
        LAlt = 0x04,
        LWin = 0x08,
        RCtrl = 0x10,
        RShift = 0x20,
        RAlt = 0x40,
        RWin = 0x80,
        /// <summary>
        /// Long names for the same bits. Control, Alt and Windows are the left-hand keys.
        /// </summary>
        LeftControl = LCtrl,
        LeftShift = LShift,
        LeftAlt = LAlt,
        LeftGui = LWin,
        RightControl = RCtrl,
        RightShift = RShift,
        RightAlt = RAlt,
        RightGui = RWin,
        Control = LCtrl,
        Alt = LAlt,
        Windows = LWin
    }
}
