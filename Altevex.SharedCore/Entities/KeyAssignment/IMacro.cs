/*
 * Macro key assignment: loop and activation modes, a UInt16 loop count like SetMacro's, and start,
 * loop and end MacroKey lists, which CreateByteData turns into bytes.
 */
using System;
using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.KeyAssignment
{
    public interface IMacro : IKeyAssignment
    {
        LoopType LoopType { get; set; }

        ActivationType ActivationType { get; set; }

        UInt16 LoopCount { get; set; }

        List<MacroKey> StartActions { get; set; }

        List<MacroKey> LoopActions { get; set; }

        List<MacroKey> EndActions { get; set; }

        byte[] CreateByteData();
    }
}
