using System;

using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;

/// <summary>
/// A fixed firmware function (mouse button, keyboard key, DPI, media, ...); presets are equal when
/// group, function name and Code match.
/// </summary>
public interface ISimplePreset : IKeyAssignment, IEquatable<ISimplePreset>
{
}
