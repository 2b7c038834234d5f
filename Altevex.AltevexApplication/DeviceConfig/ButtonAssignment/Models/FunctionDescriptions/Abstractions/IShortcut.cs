/*
 * A key assignment made of a key, settable modifiers and a one-byte delay, equatable and
 * comparable with other shortcuts.
 */
using System;

using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;

public interface IShortcut : IKeyAssignment, IEquatable<IShortcut>, IComparable<IShortcut>
{
    Modifiers Modifiers { get; set; }

    KeyboardCharacter Key { get; }

    byte Delay { get; }
}
