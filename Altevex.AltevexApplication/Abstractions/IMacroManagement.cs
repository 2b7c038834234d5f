/*
 * Internal contract for creating macros, deleting them by Guid and listing them; create and delete
 * return a bool outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Altevex.SharedCore.IPC.DTO.Results;

namespace Altevex.AltevexApplication.Abstractions;

internal interface IMacroManagement
{
    Task<bool> CreateMacro(MacroDto macro);
    Task<bool> DeleteMacro(Guid macroId);
    Task<IEnumerable<MacroDto>> GetMacros();
}
