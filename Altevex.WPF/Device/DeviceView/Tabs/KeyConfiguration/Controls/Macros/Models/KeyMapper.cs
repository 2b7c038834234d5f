/*
 * Translates between WPF Key values, one-byte HID codes and display labels through one static
 * table of KeyMap entries. Both MapKey overloads scan KeyMaps in list order and return the first
 * match. When nothing matches they fall back to the shared KeyMapNotFound entry rather than null,
 * so callers need no null check. GetKeyboardCharacter chains the Key lookup into
 * KeyboardCharacters.GetByKeyCode, so it relies on both tables using the same HID codes. Because
 * the first match wins, the order of entries decides the answer wherever a Key appears more than
 * once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models
{
        public class KeyMapper
        {
                /// <summary>
                /// Fallback for failed lookups, with label "*x*", Key.None and HID code 0. It is
                /// not in KeyMaps, and no entry there uses Key.None or code 0, so it can only come
                /// from the fallbacks.
                /// </summary>
                public static readonly KeyMap KeyMapNotFound = new KeyMap("*x*", Key.None, 0);
                
                /// <summary>
                /// Key.Enter appears twice, first with 0x28 and then with 0x58, so
                /// MapKey(Key.Enter) always finds 0x28, while MapKey((byte)0x58) still reaches the
                /// second entry. Some labels are shared: both Alt keys read "ALT", both Ctrl keys
                /// read "CTRL", and both Shift keys use the same icon, so a label alone cannot tell
                /// left from right. The fourth argument marks icon labels and the fifth marks
                /// modifiers; CapsLock is flagged as a modifier while LWin is not. Entries are not
                /// in HID order (right arrow 0x4F follows 0x50 and 0x52), which is harmless because
                /// lookups scan the whole list.
                /// </summary>
                public static List<KeyMap> KeyMaps = new List<KeyMap>
                {
                        //Alphanumeric keys
                        new KeyMap("A", Key.A, 0x04),
                        new KeyMap("B", Key.B, 0x05),
                        new KeyMap("C", Key.C, 0x06),
                        new KeyMap("D", Key.D, 0x07),
                        new KeyMap("E", Key.E, 0x08),
                        new KeyMap("F", Key.F, 0x09),
                        new KeyMap("G", Key.G, 0x0a),
                        new KeyMap("H", Key.H, 0x0b),
                        new KeyMap("I", Key.I, 0x0c),
                        new KeyMap("J", Key.J, 0x0d),
                        new KeyMap("K", Key.K, 0x0e),
                        new KeyMap("L", Key.L, 0x0f),
                        new KeyMap("M", Key.M, 0x10),
                        new KeyMap("N", Key.N, 0x11),
                        new KeyMap("O", Key.O, 0x12),
                        new KeyMap("P", Key.P, 0x13),
                        new KeyMap("Q", Key.Q, 0x14),
                        new KeyMap("R", Key.R, 0x15),
                        new KeyMap("S", Key.S, 0x16),
                        new KeyMap("T", Key.T, 0x17),
                        new KeyMap("U", Key.U, 0x18),
                        new KeyMap("V", Key.V, 0x19),
                        new KeyMap("W", Key.W, 0x1a),
                        new KeyMap("X", Key.X, 0x1b),
                        new KeyMap("Y", Key.Y, 0x1c),
                        new KeyMap("Z", Key.Z, 0x1d),
                        new KeyMap("1", Key.D1, 0x1e),
                        new KeyMap("2", Key.D2, 0x1f),
                        new KeyMap("3", Key.D3, 0x20),
                        new KeyMap("4", Key.D4, 0x21),
                        new KeyMap("5", Key.D5, 0x22),
                        new KeyMap("6", Key.D6, 0x23),
                        new KeyMap("7", Key.D7, 0x24),
                        new KeyMap("8", Key.D8, 0x25),
                        new KeyMap("9", Key.D9, 0x26),
                        new KeyMap("0", Key.D0, 0x27),
                        new KeyMap(IconFont.ToUnicode(59749), Key.Enter, 0x28, true), //ENTER
                        new KeyMap("ESC", Key.Escape, 0x29),
                        new KeyMap(IconFont.ToUnicode(59786), Key.Back, 0x2a, true), //BACKSPACE
                        new KeyMap(IconFont.ToUnicode(59750), Key.Tab, 0x2b, true), //TAB
                        new KeyMap(IconFont.ToUnicode(59800), Key.Space, 0x2c, true), //SPACE
                        new KeyMap("-", Key.OemMinus, 0x2d), //-
                        new KeyMap("=", Key.OemPlus, 0x2e), //=
                        new KeyMap("[", Key.OemOpenBrackets, 0x2f), //[
                        new KeyMap("]", Key.Oem6, 0x30), //]
                        new KeyMap("\\", Key.Oem5, 0x31), //\
                        new KeyMap(";", Key.OemSemicolon, 0x33), //;
                        new KeyMap("'", Key.Oem7, 0x34), //'
                        new KeyMap("`", Key.Oem3, 0x35), //`
                        new KeyMap(",", Key.OemComma, 0x36), //, 
                        new KeyMap(".", Key.OemPeriod, 0x37), //.
                        new KeyMap("/", Key.Oem2, 0x38), //  /
                        new KeyMap(IconFont.ToUnicode(59785), Key.CapsLock, 0x39, true, true), //CAPS LOCK
                        //function keys
                        new KeyMap("F1", Key.F1, 0x3a),
                        new KeyMap("F2", Key.F2, 0x3b),
                        new KeyMap("F3", Key.F3, 0x3c),
                        new KeyMap("F4", Key.F4, 0x3d),
                        new KeyMap("F5", Key.F5, 0x3e),
                        new KeyMap("F6", Key.F6, 0x3f),
                        new KeyMap("F7", Key.F7, 0x40),
                        new KeyMap("F8", Key.F8, 0x41),
                        new KeyMap("F9", Key.F9, 0x42),
                        new KeyMap("F10", Key.F10, 0x43),
                        new KeyMap("F11", Key.F11, 0x44),
                        new KeyMap("F12", Key.F12, 0x45),
                        new KeyMap("PRI", Key.PrintScreen, 0x46),
                        new KeyMap("SCR", Key.Scroll, 0x47),
                        new KeyMap("PAU", Key.Pause, 0x48),
                        new KeyMap("INS", Key.Insert, 0x49),
                        new KeyMap("HOM", Key.Home, 0x4a),
                        new KeyMap(IconFont.ToUnicode(59788), Key.PageUp, 0x4b, true), //page up
                        new KeyMap("DEL", Key.Delete, 0x4c),
                        new KeyMap("END", Key.End, 0x4d),
                        new KeyMap(IconFont.ToUnicode(59787), Key.PageDown, 0x4e, true), //page down
                        new KeyMap(IconFont.ToUnicode(59739), Key.Left, 0x50, true), //left arrow
                        new KeyMap(IconFont.ToUnicode(59737), Key.Up, 0x52, true), //up arrow
                        new KeyMap(IconFont.ToUnicode(59740), Key.Right, 0x4F, true), //right arrow
                        new KeyMap(IconFont.ToUnicode(59738), Key.Down, 0x51, true), //down arrow
                        new KeyMap("NUM", Key.NumLock, 0x53),
                        new KeyMap(IconFont.ToUnicode(59784), Key.Divide, 0x54, true), //divide
                        new KeyMap(IconFont.ToUnicode(59743), Key.Multiply, 0x55, true), //multiply
                        new KeyMap(IconFont.ToUnicode(59742), Key.Subtract, 0x56, true), //substract
                        new KeyMap(IconFont.ToUnicode(59741), Key.Add, 0x57, true), //Add
                        new KeyMap(IconFont.ToUnicode(59749), Key.Enter, 0x58, true), //NUMPAD enter
                        new KeyMap("N0", Key.NumPad0, 0x62),
                        new KeyMap("N1", Key.NumPad1, 0x59),
                        new KeyMap("N2", Key.NumPad2, 0x5a),
                        new KeyMap("N3", Key.NumPad3, 0x5b),
                        new KeyMap("N4", Key.NumPad4, 0x5c),
                        new KeyMap("N5", Key.NumPad5, 0x5d),
                        new KeyMap("N6", Key.NumPad6, 0x5e),
                        new KeyMap("N7", Key.NumPad7, 0x5f),
                        new KeyMap("N8", Key.NumPad8, 0x60),
                        new KeyMap("N9", Key.NumPad9, 0x61),
                        new KeyMap(".", Key.Decimal, 0x63), //.
                        //mods
                        new KeyMap("CTRL", Key.LeftCtrl, 0xe0, false, true),
                        new KeyMap(IconFont.ToUnicode(59752), Key.LWin, 0xe3, true, false),
                        new KeyMap("ALT", Key.LeftAlt, 0xe2, false, true),
                        new KeyMap("ALT", Key.RightAlt, 0xe6, false, true),
                        new KeyMap(IconFont.ToUnicode(59751), Key.Apps, 0xe7, true),//right mod
                        new KeyMap("CTRL", Key.RightCtrl, 0xe4, false, true),
                        new KeyMap(IconFont.ToUnicode(59748), Key.RightShift, 0xe5, true, true),//right shift
                        new KeyMap(IconFont.ToUnicode(59748), Key.LeftShift, 0xe1, true, true),//shift
                };

                /// <summary>
                /// Looks up by HID code: for example, 0x04 returns the "A" entry, while a code no
                /// entry carries, such as 0xff, falls through to KeyMapNotFound.
                /// </summary>
                public static KeyMap MapKey(byte hid)
                {
                        // Returns early for 0 so that code never reaches the scan; the result is
                        // the same object the scan's fallback would give, since no entry carries
                        // code 0.
                        if (hid == 0)
                                return KeyMapNotFound;

                        // List.Find returns the first matching entry or null, and the
                        // null-coalescing operator turns null into the shared fallback.
                        return KeyMaps.Find(km => km.HidCode == hid) ?? KeyMapNotFound;
                }

                /// <summary>
                /// Looks up by WPF Key. Key.D1, for example, returns the "1" entry with code 0x1e,
                /// and keys not in the table, including Key.None, return KeyMapNotFound.
                /// </summary>
                public static KeyMap MapKey(Key key)
                {
                        // Because Find stops at the first match, this overload never reaches an
                        // entry added later for a Key that is already listed.
                        return KeyMaps.Find(k => k.Key == key) ?? KeyMapNotFound;
                }

                /// <summary>
                /// Looks up through MapKey, so a key missing from KeyMaps reads HID code 0.
                /// </summary>
                public static KeyboardCharacter GetKeyboardCharacter(Key key)
                {
                        // Key.Enter yields 0x28 here, never 0x58, because MapKey picks the first
                        // Enter entry.
                        return KeyboardCharacters.GetByKeyCode(MapKey(key).HidCode);
                }
        }
}
