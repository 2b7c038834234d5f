/*
 * Prism event payload that combines a KeyboardLEDAssignmentMode value, a list of integer LED IDs
 * and a WPF Color; the list stays null unless the publisher sets it.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Altevex.WPF.Wpf3d.Events
{
    public class SetKeyboardLEDAssignmentModeArgs
    {
        public KeyboardLEDAssignmentMode KeyboardLEDAssignmentMode { get; set; }
        public List<int> AreaLEDIds { get; set; }
        public Color AssignmentColor { get; set; }
    }

    public class SetKeyboardLEDAssignmentModeEvent : Prism.Events.PubSubEvent<SetKeyboardLEDAssignmentModeArgs>
    {
    }
}
