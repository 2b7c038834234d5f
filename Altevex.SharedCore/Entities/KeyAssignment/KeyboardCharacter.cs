/*
 * Describes a key as one USB HID usage byte together with one or more display names. The keys
 * referred to by name elsewhere are created once as static fields, and KeyboardCharacters places
 * these same objects in its group lists. As a result, a lookup there returns the very instance
 * held by the static field. The class does not override Equals, so two instances built separately
 * with the same code are not equal.
 */
using System.Collections.Generic;
using System.Linq;

namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// A keyboard key by its USB HID usage code, with its names. The named keys below are shared
    /// instances; KeyboardCharacters lists them all by group.
    /// </summary>
    public class KeyboardCharacter
    {
        /// <summary>
        /// The names array is not checked. With no names, Names is empty and ToString throws,
        /// because First has nothing to return.
        /// </summary>
        public KeyboardCharacter(byte code, params string[] names)
        {
            Code = code;
            // The params array is stored as it is, so Names is exactly the sequence the caller
            // passed.
            Names = names;
        }

        /// <summary>
        /// Letter codes rise by one from A at 0x04. For example, Q, the 17th letter, is 0x04 + 16 =
        /// 0x14.
        /// </summary>
        public static readonly KeyboardCharacter A = new KeyboardCharacter(0x04, "A");
        public static readonly KeyboardCharacter B = new KeyboardCharacter(0x05, "B");
        public static readonly KeyboardCharacter C = new KeyboardCharacter(0x06, "C");
        public static readonly KeyboardCharacter D = new KeyboardCharacter(0x07, "D");
        public static readonly KeyboardCharacter E = new KeyboardCharacter(0x08, "E");
        public static readonly KeyboardCharacter I = new KeyboardCharacter(0x0C, "I");
        public static readonly KeyboardCharacter K = new KeyboardCharacter(0x0E, "K");
        public static readonly KeyboardCharacter M = new KeyboardCharacter(0x10, "M");
        public static readonly KeyboardCharacter N = new KeyboardCharacter(0x11, "N");
        public static readonly KeyboardCharacter Q = new KeyboardCharacter(0x14, "Q");
        public static readonly KeyboardCharacter R = new KeyboardCharacter(0x15, "R");
        public static readonly KeyboardCharacter S = new KeyboardCharacter(0x16, "S");
        public static readonly KeyboardCharacter U = new KeyboardCharacter(0x18, "U");
        public static readonly KeyboardCharacter V = new KeyboardCharacter(0x19, "V");
        public static readonly KeyboardCharacter W = new KeyboardCharacter(0x1A, "W");
        public static readonly KeyboardCharacter X = new KeyboardCharacter(0x1B, "X");
        public static readonly KeyboardCharacter Y = new KeyboardCharacter(0x1C, "Y");
        public static readonly KeyboardCharacter Z = new KeyboardCharacter(0x1D, "Z");
        /// <summary>
        /// Caps Lock (0x39) comes just before F1 (0x3A), which makes F4 0x3A + 3 = 0x3D.
        /// </summary>
        public static readonly KeyboardCharacter CapsLock = new KeyboardCharacter(0x39, "Caps Lock");
        public static readonly KeyboardCharacter F4 = new KeyboardCharacter(0x3D, "F4");
        /// <summary>
        /// Insert through Page Down occupy the consecutive codes 0x49 to 0x4E.
        /// </summary>
        public static readonly KeyboardCharacter Insert = new KeyboardCharacter(0x49, "Insert");
        public static readonly KeyboardCharacter Home = new KeyboardCharacter(0x4A, "Home");
        public static readonly KeyboardCharacter PageUp = new KeyboardCharacter(0x4B, "Page Up");
        public static readonly KeyboardCharacter Delete = new KeyboardCharacter(0x4C, "Delete");
        public static readonly KeyboardCharacter End = new KeyboardCharacter(0x4D, "End");
        public static readonly KeyboardCharacter PageDown = new KeyboardCharacter(0x4E, "Page Down");
        /// <summary>
        /// The second name is generic and the right-hand modifiers in KeyboardCharacters use it
        /// too, for example "Ctrl" for 0xE0 and 0xE4. Only Code tells the two sides apart.
        /// </summary>
        public static readonly KeyboardCharacter LeftCtrl = new KeyboardCharacter(0xE0, "Left Ctrl", "Ctrl");
        public static readonly KeyboardCharacter LeftShift = new KeyboardCharacter(0xE1, "Left Shift", "Shift");
        public static readonly KeyboardCharacter LeftAlt = new KeyboardCharacter(0xE2, "Left Alt", "Alt");
        public static readonly KeyboardCharacter LeftGUI = new KeyboardCharacter(0xE3, "Left Windows", "Windows");

        /// <summary>
        /// USB HID usage code of the key, e.g. 0x04 for A.
        /// </summary>
        public byte Code { get; }

        /// <summary>
        /// The first name is the one shown.
        /// </summary>
        public IEnumerable<string> Names { get; }

        /// <summary>
        /// For example, LeftCtrl gives "Left Ctrl" and never "Ctrl".
        /// </summary>
        public override string ToString() => Names.First();
    }
}
