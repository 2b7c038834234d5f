/*
 * Declares a key assignment identified only by a numeric code, with equality checks.
 */
using System;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public interface ISimplePreset : IKeyAssignment, IEquatable<ISimplePreset>
{
    uint Code { get; }
}
