/*
 * Builds the catalogue of key assignments that buttons and keys can be mapped to, and exposes it
 * whole or filtered by device family. GetAllAssignments creates a new list on every call:
 * mouse-button functions, one keyboard entry per HID key from KeyboardCharacters.Keys, fixed
 * modifier-plus-key shortcuts, then DPI, browser and multimedia functions, in that order. Keyboard
 * entry names come from the localizer passed to the constructor, which is held in a static field
 * shared by every instance.
 */
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.KeyAssignment.SimplePresets;
using Altevex.AltevexApplication.Models.KeyAssignmentModels;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys;
using Altevex.SharedCore.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.AltevexApplication.DeviceConfig.KeyAssignment.Collections
{
    /// <summary>
    /// Implements IKeyAssignmentCollection and caches nothing, so every read of a property rebuilds
    /// all entries.
    /// </summary>
    public class KeyAssignmentCollection : IKeyAssignmentCollection
    {
        /// <summary>
        /// The HID code localizer.
        /// </summary>
        private static IUsbHidCodeLocalizer _hidLocalizer;
        /// <summary>
        /// Initializes the key assignment collection.
        /// </summary>
        /// <param name="hidLocalizer">The HID localizer.</param>
        public KeyAssignmentCollection(IUsbHidCodeLocalizer hidLocalizer)
        {
            // The field is static, so the localizer from the most recently constructed instance is
            // the one every instance uses when it builds keyboard names.
            _hidLocalizer = hidLocalizer;
        }
        /// <summary>
        /// Each read calls GetAllAssignments, so it yields new objects and repeats one localizer
        /// lookup per keyboard key.
        /// </summary>
        public IEnumerable<IKeyAssignment> All => GetAllAssignments();
        /// <summary>
        /// HasFlag keeps an entry when all bits of the given family are set in its
        /// SupportedDevices. An entry that carries several families therefore appears in several of
        /// these filtered lists.
        /// </summary>
        public IEnumerable<IKeyAssignment> MouseKeyAssignments => All.Where(x => x.SupportedDevices.HasFlag(Altevex.SharedCore.Entities.DeviceFamily.MouseOrLaptopKeyboard));
        public IEnumerable<IKeyAssignment> KeyboardKeyAssignments => All.Where(x => x.SupportedDevices.HasFlag(Altevex.SharedCore.Entities.DeviceFamily.Keyboard));
        public IEnumerable<IKeyAssignment> HeadsetKeyAssignments => All.Where(x => x.SupportedDevices.HasFlag(Altevex.SharedCore.Entities.DeviceFamily.Headset));
        /// <summary>
        /// Returns the entries in insertion order, as a List typed as IEnumerable. Static, but it
        /// reads the static localizer field, so an instance must have been constructed first.
        /// </summary>
        private static IEnumerable<IKeyAssignment> GetAllAssignments()
        {
            // Each entry pairs a function code cast to byte with a display name and a numeric
            // third argument. Several entries share the same third value.
            var assignments = new List<IKeyAssignment> {

                #region Simple Mouse Presets

                new MouseFunction((byte)MouseFunctions.Left,                   "Primary",      0xE94E),
                new MouseFunction((byte)MouseFunctions.Right,                  "Secondary",    0xE94E),
                new MouseFunction((byte)MouseFunctions.Middle,                 "Wheel Click",  0xE94E),
                new MouseFunction((byte)MouseFunctions.DoubleClick,            "Double Click", 0xE94E),
                new MouseFunction((byte)MouseFunctions.NavigateForward,        "Forward",      0xE91E),
                new MouseFunction((byte)MouseFunctions.NavigateBackward,       "Backward",     0xE91D),
                new MouseFunction((byte)MouseFunctions.DpiLockHorizontalLeft,  "Tilt Left",    0xE921),
                new MouseFunction((byte)MouseFunctions.DpiLockHorizontalRight, "Tilt Right",   0xE922),
                new MouseFunction((byte)MouseFunctions.NavigateUp,             "Scroll Up",    0xE995),
                new MouseFunction((byte)MouseFunctions.NavigateDown,           "Scroll Down",  0xE994),
                #endregion

            };

            #region Simple Keyboard Presets

            // One KeyboardFunction per item in KeyboardCharacters.Keys, in that collection's
            // order; an empty collection adds no keyboard entries.
            foreach (var pair in Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys.KeyboardCharacters.Keys)
            {
                // The HID code is passed both as the function code and as the localizer lookup
                // key. The parameterless ToUpper follows the current culture's casing rules, and a
                // null name from the localizer would throw here.
                assignments.Add(new KeyboardFunction(pair.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(pair.Code).ToUpper()));
            }

            #endregion


            #region Shortcuts

            // Each shortcut has a single modifier and key, a (byte)0 third argument, and the group
            // "Basic Shortcuts".
            var shortcuts = new List<IKeyAssignment> {
                new Shortcut(Modifiers.LAlt, KeyboardCharacter.F4,      (byte)0, "Basic Shortcuts", "Close App", 0xE972),
                new Shortcut(Modifiers.LWin, KeyboardCharacter.D,       (byte)0, "Basic Shortcuts", "Hide / display the desktop",0xE97A),
                new Shortcut(Modifiers.LWin, KeyboardCharacter.M,       (byte)0, "Basic Shortcuts", "Minimize all windows",0xE978),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.S,      (byte)0, "Basic Shortcuts", "Save",0xE984),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.C,      (byte)0, "Basic Shortcuts", "Copy",0xE973),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.V,      (byte)0, "Basic Shortcuts", "Paste",0xE975),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.X,      (byte)0, "Basic Shortcuts", "Cut",0xE974),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.A,      (byte)0, "Basic Shortcuts", "Select All",0xE976),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.N,      (byte)0, "Basic Shortcuts", "New Document",0xE97B),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.Y,      (byte)0, "Basic Shortcuts", "Redo",0xE981),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.Z,      (byte)0, "Basic Shortcuts", "Undo",0xE982),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.B,      (byte)0, "Basic Shortcuts", "Bold Text",0xE97C),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.I,      (byte)0, "Basic Shortcuts", "Italicize Text",0xE97D),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.U,      (byte)0, "Basic Shortcuts", "Underline Text",0xE97E),
                new Shortcut(Modifiers.LCtrl, KeyboardCharacter.K,      (byte)0, "Basic Shortcuts", "Create a Hyperlink",0xE97F),
            };

            // Appended after all keyboard keys, so shortcuts follow the full key list in All.
            assignments.AddRange(shortcuts);

            #endregion

            #region SimplePresets

            #region DPI-Function

            // The three DPI entries have different function codes but share the same third
            // argument.
            assignments.Add(new DpiFunction((byte)DpiFunctions.DpiCycle,   "DPI Cycle",    0xE912));
            assignments.Add(new DpiFunction((byte)DpiFunctions.DpiUp,      "DPI Up",       0xE912));
            assignments.Add(new DpiFunction((byte)DpiFunctions.DpiDown,    "DPI Down",     0xE912));
            #endregion


            #region Browser-Function
            // Browser entries follow the DPI entries; "New Tab" and "New Window" share the same
            // third argument.
            assignments.Add(new BrowserFunction((byte)BrowserFunctions.BrowserOpen,    "Open Browser",  0xE96C));
            assignments.Add(new BrowserFunction((byte)BrowserFunctions.BrowserSearch,  "Search",        0xE96E));
            assignments.Add(new BrowserFunction((byte)BrowserFunctions.BrowserStop,    "Stop",          0xE970));
            assignments.Add(new BrowserFunction((byte)BrowserFunctions.BrowserRefresh, "Refresh",       0xE971));
            assignments.Add(new BrowserFunction((byte)BrowserFunctions.TabNew,         "New Tab",       0xE96F));
            assignments.Add(new BrowserFunction((byte)BrowserFunctions.WindowNew,      "New Window",    0xE96F));


            #region Media-Function
            // "Stop" is also the display name of a browser entry, so the two can be told apart
            // only by type and code, not by name.
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.TrackPrevious,    "Previous Track",  0xE960));
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.TrackNext,        "Next Track",      0xE963));
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.PlayPause,        "Play Pause",      0xE962));
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.MediaStop,        "Stop",            0xE961));
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.Mute,             "Mute",            0xE985));
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.VolumeUp,         "Volume Up",       0xE987));
            assignments.Add(new MultimediaFunction((byte)MultimediaFunctions.VolumeDown,       "Volume Down",     0xE986));
            #endregion

            #endregion

            #endregion


            // The list is built anew on each call, so callers that change it do not affect later
            // results.
            return assignments;
        }
    }
}
