using System;
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.SharedCore.IPC.DTO.Results;

/// <summary>
/// A stored macro as the service keeps and sends it: id, group and function name, how it loops
/// and the key actions it plays.
/// </summary>
public class MacroDto
{
    public Guid MacroId { get; set; }

    public string GroupName { get; set; }

    public string FunctionName { get; set; }

    public LoopType LoopType { get; set; }

    public ushort LoopCount { get; set; }

    public List<MacroKey> LoopActions { get; set; }

    /// <summary>
    /// The display name "GroupName/FunctionName"; readers take the part after the last slash as
    /// the function name.
    /// </summary>
    public string CreateMacroNameFromFunctionAndGroup()
    {
        return $"{GroupName}/{FunctionName}";
    }
}
