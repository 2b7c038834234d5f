/*
 * Builds one catalog of the functions a device button can be assigned and exposes it whole or
 * filtered by device family. The static constructor builds the mouse commands once for all
 * instances. Each instance constructor builds keyboard keys with names from the injected
 * localizer, then calls GetAllAssignments. That method joins the mouse commands, the keyboard
 * keys, a fixed set of shortcuts and DPI, browser, multimedia, Easy Shift and profile functions,
 * and the factory's software functions into one list. The localizer sits in a static field, so
 * each new instance replaces the one that earlier instances used.
 */
using System.Collections.Generic;
using System.Linq;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Collections
{
    public class KeyAssignmentCollection : IKeyAssignmentCollection
    {
        /// <summary>
        /// Static but set by every constructor call. The key-name lambdas read this field whenever
        /// the keyboard query is enumerated.
        /// </summary>
        private static IUsbHidCodeLocalizer _hidLocalizer;

        /// <summary>
        /// A deferred LINQ query, not a list. It is materialized once when GetAllAssignments copies
        /// it into the combined list.
        /// </summary>
        private readonly IEnumerable<IKeyAssignment> _keyboardFunctions;
        private readonly IEnumerable<IKeyAssignment> _allAssignments;
        /// <summary>
        /// Shared by all instances and filled only by the static constructor. Of these entries,
        /// only Backward and Forward name their device families explicitly.
        /// </summary>
        private static readonly IEnumerable<IKeyAssignment> _mouseFunctions;

        static KeyAssignmentCollection()
        {
            _mouseFunctions = new List<IKeyAssignment>
            {
                new MouseFunction(MouseCommand.Primary, "Primary", 59726),
                new MouseFunction(MouseCommand.Secondary, "Secondary", 59726),
                new MouseFunction(MouseCommand.WheelClick, "Wheel Click", 59726),
                new MouseFunction(MouseCommand.DoubleClick, "Double Click", 59726),
                new MouseFunction(MouseCommand.Backward, DeviceFamily.Mouse | DeviceFamily.Keyboard, "Backward", 59677),
                new MouseFunction(MouseCommand.Forward, DeviceFamily.Mouse | DeviceFamily.Keyboard, "Forward", 59678),
                new MouseFunction(MouseCommand.TiltLeft, "Tilt Left", 59681),
                new MouseFunction(MouseCommand.TiltRight, "Tilt Right", 59682),
                new MouseFunction(MouseCommand.ScrollUp, "Scroll Up", 59797),
                new MouseFunction(MouseCommand.ScrollDown, "Scroll Down", 59796),
            };
        }

        public KeyAssignmentCollection(IUsbHidCodeLocalizer hidLocalizer)
        {
            _hidLocalizer = hidLocalizer;
            // Each letter's label is its localized key name in upper case, so sorting by Label
            // follows the localized text rather than the HID code.
            var letters = KeyboardCharacters.Letters.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())).OrderBy(x => x.Label);
            var letterEqualityComparer = new KeyboardFunctionLabelEqualityComparer();
            // Distinct with the label comparer keeps only the first code for each label in the
            // sorted order. Two special-character codes that both localize to "#" would therefore
            // appear once.
            var spChars = KeyboardCharacters.SpecialCharacters.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())).OrderBy(x => x.Label).Distinct(letterEqualityComparer);
            // Union keeps first-occurrence order: letters, special characters, numbers, text
            // control, navigation, function, numpad, then control. It compares with
            // KeyboardFunction's own equality, not the label comparer. Numpad keys take their
            // first listed name instead of a localized one.
            _keyboardFunctions = letters.Union(spChars).Union(KeyboardCharacters.Numbers.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())))
                .Union(KeyboardCharacters.TextControl.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())))
                .Union(KeyboardCharacters.Navigation.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())))
                .Union(KeyboardCharacters.Function.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())))
                .Union(KeyboardCharacters.Numpad.Select(x => new KeyboardFunction(x.Code, x.Names.First().ToUpper())))
                .Union(KeyboardCharacters.Control.Select(x => new KeyboardFunction(x.Code, _hidLocalizer.GetLocalizedNameForHidKeyCode(x.Code).ToUpper())));
            // Must come after _keyboardFunctions is assigned, because GetAllAssignments enumerates
            // that query.
            _allAssignments = GetAllAssignments();
        }
        /// <summary>
        /// Returns the same list built in the constructor on every access.
        /// </summary>
        public IEnumerable<IKeyAssignment> All => _allAssignments;
        /// <summary>
        /// Filtered again on every enumeration. HasFlag matches any entry whose flags include
        /// Mouse, so an entry marked Mouse | Keyboard also appears in KeyboardKeyAssignments.
        /// </summary>
        public IEnumerable<IKeyAssignment> MouseKeyAssignments => All.Where(x => x.SupportedDevices.HasFlag(DeviceFamily.Mouse));
        public IEnumerable<IKeyAssignment> KeyboardKeyAssignments => All.Where(x => x.SupportedDevices.HasFlag(DeviceFamily.Keyboard));
        public IEnumerable<IKeyAssignment> HeadsetKeyAssignments => All.Where(x => x.SupportedDevices.HasFlag(DeviceFamily.Headset));

        /// <summary>
        /// Order of the result: mouse commands, keyboard keys, the fixed additions in their listed
        /// order, then software functions.
        /// </summary>
        private IEnumerable<IKeyAssignment> GetAllAssignments()
        {
            // ToList makes a new list, so the AddRange calls below never grow the shared static
            // mouse list.
            var result = _mouseFunctions.ToList();
            result.AddRange(_keyboardFunctions);

            var addition = new List<IKeyAssignment>();
            // Shortcuts pair one modifier with one key, for example Control plus S. Several
            // entries here reuse the same trailing number.
            addition.AddRange(new List<IKeyAssignment>
            {
                new Shortcut(Modifiers.Alt, KeyboardCharacter.F4, 0, "Basic Shortcuts", "Close App", 59762),
                new Shortcut(Modifiers.Windows, KeyboardCharacter.D, 0, "Basic Shortcuts", "Hide / display the desktop", 59770),
                new Shortcut(Modifiers.Windows, KeyboardCharacter.M, 0, "Basic Shortcuts", "Minimize all windows", 59768),
                new Shortcut(Modifiers.Control, KeyboardCharacter.S, 0, "Basic Shortcuts", "Save", 59780),
                new Shortcut(Modifiers.Control, KeyboardCharacter.C, 0, "Basic Shortcuts", "Copy", 59763),
                new Shortcut(Modifiers.Control, KeyboardCharacter.V, 0, "Basic Shortcuts", "Paste", 59765),
                new Shortcut(Modifiers.Control, KeyboardCharacter.X, 0, "Basic Shortcuts", "Cut", 59764),
                new Shortcut(Modifiers.Control, KeyboardCharacter.A, 0, "Basic Shortcuts", "Select All", 59766),
                new Shortcut(Modifiers.Control, KeyboardCharacter.N, 0, "Basic Shortcuts", "New Document", 59771),
                new Shortcut(Modifiers.Control, KeyboardCharacter.Y, 0, "Basic Shortcuts", "Redo", 59777),
                new Shortcut(Modifiers.Control, KeyboardCharacter.Z, 0, "Basic Shortcuts", "Undo", 59778),
                new Shortcut(Modifiers.Control, KeyboardCharacter.B, 0, "Basic Shortcuts", "Bold Text", 59772),
                new Shortcut(Modifiers.Control, KeyboardCharacter.I, 0, "Basic Shortcuts", "Italicize Text", 59773),
                new Shortcut(Modifiers.Control, KeyboardCharacter.U, 0, "Basic Shortcuts", "Underline Text", 59774),
                new Shortcut(Modifiers.Control, KeyboardCharacter.K, 0, "Basic Shortcuts", "Create a Hyperlink", 59775),

                new DpiFunction(DpiCommands.Next, "DPI Cycle", 59666),
                new DpiFunction(DpiCommands.Increment, "DPI Up", 59666),
                new DpiFunction(DpiCommands.Decrement, "DPI Down", 59666),

                new BrowserFunction(BrowserCommand.Mail, "Open Browser", 59756),
                new BrowserFunction(BrowserCommand.Search, "Search", 59758),
                new BrowserFunction(BrowserCommand.Stop, "Stop", 59760),
                new BrowserFunction(BrowserCommand.Refresh, "Refresh", 59761),
                new BrowserFunction(BrowserCommand.NewTab, "New Tab", 59759),
                new BrowserFunction(BrowserCommand.NewWindow, "New Window", 59759),

                new MultimediaFunction(MultimediaCommand.Previous, "Previous Track", 59744),
                new MultimediaFunction(MultimediaCommand.Next, "Next Track", 59747),
                new MultimediaFunction(MultimediaCommand.PlayPause, "Play Pause", 59746),
                new MultimediaFunction(MultimediaCommand.Stop, "Stop", 59745),
                new MultimediaFunction(MultimediaCommand.Mute, "Mute", 59781),
                new MultimediaFunction(MultimediaCommand.IncrementVol, "Volume Up", 59783),
                new MultimediaFunction(MultimediaCommand.DecrementVol, "Volume Down", 59782),

                new EasyshiftFunctions(EasyshiftTypes.Press, "Easy Shift [+]", 59666),

                new ProfileFunction(ProfileType.Next, "Profile Cycle", 59798),
                new ProfileFunction(ProfileType.Increment, "Profile Up", 59679),
                new ProfileFunction(ProfileType.Decrement, "Profile Down", 59676),
            });
            // Appended after the keyboard keys, so filtered views list these after the plain keys.
            result.AddRange(addition);

            // Calls the factory again for every instance, so each instance gets its own
            // software-function entries.
            result.AddRange(AssignmentCollectionsFactory.CreateSoftwareFunctionsList());
            return result;
        }
    }

    /// <summary>
    /// Treats two keyboard functions as equal when their labels match exactly, with case-sensitive
    /// ordinal comparison, whatever their codes. It is used only for the special-character Distinct
    /// in the constructor.
    /// </summary>
    internal class KeyboardFunctionLabelEqualityComparer : IEqualityComparer<KeyboardFunction>
    {
        public bool Equals(KeyboardFunction x, KeyboardFunction y)
        {
            return x.Label == y.Label;
        }

        public int GetHashCode(KeyboardFunction obj)
        {
            // Hashes the label alone, which keeps it consistent with Equals. Equal labels give
            // equal hashes.
            return obj.Label.GetHashCode();
        }
    }
}
