/*
 * Collects all 106 known keys in eight static lists. Keys that already exist as KeyboardCharacter
 * statics are reused, and the rest are created here, so each code has exactly one instance. The
 * lookups search the groups in the fixed order Letters, Numbers, TextControl, SpecialCharacters,
 * Function, Navigation, Numpad, Control. GetByAssignmentCode takes one byte out of an int and
 * passes it to GetByKeyCode. Every code appears in exactly one group, so the search order only
 * matters if a duplicate code is added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// All keyboard keys by group, in USB HID usage code order within each group.
    /// </summary>
    public static class KeyboardCharacters
    {
        /// <summary>
        /// There are 26 letters with the contiguous codes 0x04 to 0x1D. Some of them are shared
        /// statics and the rest are created in place.
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> Letters = new List<KeyboardCharacter>
        {
            KeyboardCharacter.A, KeyboardCharacter.B, KeyboardCharacter.C, KeyboardCharacter.D, KeyboardCharacter.E,
            new KeyboardCharacter(0x09, "F"), new KeyboardCharacter(0x0A, "G"), new KeyboardCharacter(0x0B, "H"),
            KeyboardCharacter.I, new KeyboardCharacter(0x0D, "J"), KeyboardCharacter.K, new KeyboardCharacter(0x0F, "L"),
            KeyboardCharacter.M, KeyboardCharacter.N, new KeyboardCharacter(0x12, "O"), new KeyboardCharacter(0x13, "P"),
            KeyboardCharacter.Q, KeyboardCharacter.R, KeyboardCharacter.S, new KeyboardCharacter(0x17, "T"),
            KeyboardCharacter.U, KeyboardCharacter.V, KeyboardCharacter.W, KeyboardCharacter.X, KeyboardCharacter.Y,
            KeyboardCharacter.Z
        };

        /// <summary>
        /// The digits run from 1 at 0x1E up to 9 at 0x26, and 0 comes last at 0x27.
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> Numbers = new List<KeyboardCharacter>
        {
            new KeyboardCharacter(0x1E, "1"), new KeyboardCharacter(0x1F, "2"), new KeyboardCharacter(0x20, "3"),
            new KeyboardCharacter(0x21, "4"), new KeyboardCharacter(0x22, "5"), new KeyboardCharacter(0x23, "6"),
            new KeyboardCharacter(0x24, "7"), new KeyboardCharacter(0x25, "8"), new KeyboardCharacter(0x26, "9"),
            new KeyboardCharacter(0x27, "0")
        };

        /// <summary>
        /// Esc also has the name "Escape". ToString still shows "Esc".
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> TextControl = new List<KeyboardCharacter>
        {
            new KeyboardCharacter(0x28, "Enter"), new KeyboardCharacter(0x29, "Esc", "Escape"),
            new KeyboardCharacter(0x2A, "Backspace"), new KeyboardCharacter(0x2B, "Tab"),
            new KeyboardCharacter(0x2C, "Space")
        };

        /// <summary>
        /// The "&lt;" key has the code 0x64, which lies outside the run 0x2D to 0x38. This group is
        /// therefore in code order but not contiguous.
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> SpecialCharacters = new List<KeyboardCharacter>
        {
            new KeyboardCharacter(0x2D, "-"), new KeyboardCharacter(0x2E, "="), new KeyboardCharacter(0x2F, "["),
            new KeyboardCharacter(0x30, "]"), new KeyboardCharacter(0x31, "\\"), new KeyboardCharacter(0x32, "#"),
            new KeyboardCharacter(0x33, ";"), new KeyboardCharacter(0x34, "'"), new KeyboardCharacter(0x35, "`"),
            new KeyboardCharacter(0x36, ","), new KeyboardCharacter(0x37, "."), new KeyboardCharacter(0x38, "/"),
            new KeyboardCharacter(0x64, "<")
        };

        /// <summary>
        /// F1 to F12 use 0x3A to 0x45. F4 is the shared static.
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> Function = new List<KeyboardCharacter>
        {
            new KeyboardCharacter(0x3A, "F1"), new KeyboardCharacter(0x3B, "F2"), new KeyboardCharacter(0x3C, "F3"),
            KeyboardCharacter.F4, new KeyboardCharacter(0x3E, "F5"), new KeyboardCharacter(0x3F, "F6"),
            new KeyboardCharacter(0x40, "F7"), new KeyboardCharacter(0x41, "F8"), new KeyboardCharacter(0x42, "F9"),
            new KeyboardCharacter(0x43, "F10"), new KeyboardCharacter(0x44, "F11"), new KeyboardCharacter(0x45, "F12")
        };

        /// <summary>
        /// The arrows follow their codes: Right 0x4F, Left 0x50, Down 0x51, Up 0x52.
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> Navigation = new List<KeyboardCharacter>
        {
            new KeyboardCharacter(0x46, "Print Screen"), new KeyboardCharacter(0x47, "Scroll Lock"),
            new KeyboardCharacter(0x48, "Pause"), KeyboardCharacter.Insert, KeyboardCharacter.Home, KeyboardCharacter.PageUp,
            KeyboardCharacter.Delete, KeyboardCharacter.End, KeyboardCharacter.PageDown,
            new KeyboardCharacter(0x4F, "Right Arrow"), new KeyboardCharacter(0x50, "Left Arrow"),
            new KeyboardCharacter(0x51, "Down Arrow"), new KeyboardCharacter(0x52, "Up Arrow")
        };

        /// <summary>
        /// 17 keys with the contiguous codes 0x53 to 0x63.
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> Numpad = new List<KeyboardCharacter>
        {
            new KeyboardCharacter(0x53, "Num Lock"), new KeyboardCharacter(0x54, "Num /"), new KeyboardCharacter(0x55, "Num *"),
            new KeyboardCharacter(0x56, "Num -"), new KeyboardCharacter(0x57, "Num +"), new KeyboardCharacter(0x58, "Num Enter"),
            new KeyboardCharacter(0x59, "Num 1"), new KeyboardCharacter(0x5A, "Num 2"), new KeyboardCharacter(0x5B, "Num 3"),
            new KeyboardCharacter(0x5C, "Num 4"), new KeyboardCharacter(0x5D, "Num 5"), new KeyboardCharacter(0x5E, "Num 6"),
            new KeyboardCharacter(0x5F, "Num 7"), new KeyboardCharacter(0x60, "Num 8"), new KeyboardCharacter(0x61, "Num 9"),
            new KeyboardCharacter(0x62, "Num 0"), new KeyboardCharacter(0x63, "Num .")
        };

        /// <summary>
        /// Mixes Caps Lock (0x39), Menu (0x65) and the eight modifiers 0xE0 to 0xE7. Menu also has
        /// the name "Application".
        /// </summary>
        public static readonly IEnumerable<KeyboardCharacter> Control = new List<KeyboardCharacter>
        {
            KeyboardCharacter.CapsLock, new KeyboardCharacter(0x65, "Menu", "Application"),
            KeyboardCharacter.LeftCtrl, KeyboardCharacter.LeftShift, KeyboardCharacter.LeftAlt, KeyboardCharacter.LeftGUI,
            new KeyboardCharacter(0xE4, "Right Ctrl", "Ctrl"), new KeyboardCharacter(0xE5, "Right Shift", "Shift"),
            new KeyboardCharacter(0xE6, "Right Alt", "Alt"), new KeyboardCharacter(0xE7, "Right Windows", "Windows")
        };

        /// <summary>
        /// The key with this HID code, or null when no group has it.
        /// </summary>
        public static KeyboardCharacter GetByKeyCode(byte code)
        {
            // Every call walks the concatenated groups again, up to 106 keys. A code that no group
            // contains, such as 0x00, returns null.
            return Letters.Concat(Numbers).Concat(TextControl).Concat(SpecialCharacters).Concat(Function)
                .Concat(Navigation).Concat(Numpad).Concat(Control)
                .FirstOrDefault(x => x.Code == code);
        }

        /// <summary>
        /// The key of a keyboard key function code, which carries the HID code in the byte below
        /// the group byte (KeyAssignmentHelper.CreateKeyCodeSequence(12, code)); e.g. 0x0C040000
        /// gives A.
        /// </summary>
        public static KeyboardCharacter GetByAssignmentCode(int assignmentCode)
        {
            // Shifting right by 16 and masking with 0xFF keeps bits 16 to 23 only. The top (group)
            // byte is ignored. For example, 0x0C3A0000 gives 0x3A, which is F1. For a negative int
            // the sign bits brought in by the shift are removed by the mask.
            return GetByKeyCode((byte)((assignmentCode >> 16) & 0xFF));
        }
    }
}
