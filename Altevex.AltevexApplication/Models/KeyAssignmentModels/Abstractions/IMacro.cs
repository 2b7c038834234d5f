/*
 * Defines a macro key assignment built from three MacroKey lists run as start, loop and end
 * actions, with LoopType and LoopCount deciding repetition and ActivationType choosing whether it
 * fires on press or on release.
 */
using System;
using System.Collections.Generic;
using MacroKey = Altevex.AltevexApplication.Models.KeyAssignmentModels.Macros.MacroKey;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public enum LoopType
{
    Single,
    Hold,
    Toggle,
    SingleAlternating
}

public enum ActivationType
{
    OnRelease,
    OnPress
}

public interface IMacro : IKeyAssignment
{
    LoopType LoopType { get; set; }
    ActivationType ActivationType { get; set; }
    ushort LoopCount { get; set; }
    List<MacroKey> StartActions { get; set; }
    List<MacroKey> LoopActions { get; set; }
    List<MacroKey> EndActions { get; set; }
}
