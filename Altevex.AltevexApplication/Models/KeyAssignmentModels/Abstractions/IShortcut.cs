/*
 * Describes a shortcut as a combinable set of modifier flags, one keyboard key and a byte-sized
 * delay; shortcuts support equality checks and ordering.
 */
using KeyboardCharacter = Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys.KeyboardCharacter;
using Modifiers = Altevex.AltevexApplication.Models.KeyAssignmentModels.HIDKeys.Modifiers;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public interface IShortcut : IKeyAssignment, IEquatable<IShortcut>, IComparable<IShortcut>
{
    Modifiers Modifiers { get; set; }
    KeyboardCharacter Key { get; }
    byte Delay { get; }
}
