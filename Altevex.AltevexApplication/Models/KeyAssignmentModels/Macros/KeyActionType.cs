/*
 * Two-value enum that marks whether a macro step presses a key or releases it, so a press and its
 * matching release are recorded as separate steps.
 */
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys;
using Altevex.SharedCore.HID;
using Altevex.SharedCore.HID.Keyboard;
using KeyboardCharacter = Altevex.SharedCore.HID.Keyboard.KeyboardCharacter;
using Modifiers = Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys.Modifiers;
using MouseButton = Altevex.SharedCore.Models.MouseButton;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Macros;

public enum KeyActionType
{
    KeyDown,
    KeyUp
}
