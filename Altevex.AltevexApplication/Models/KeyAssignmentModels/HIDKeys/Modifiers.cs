/*
 * Flag set with one bit for each left and right Ctrl, Shift, Alt and Win key, so any combination
 * fits in one byte.
 */
using Altevex.SharedCore.HID.Keyboard;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys;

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
}
