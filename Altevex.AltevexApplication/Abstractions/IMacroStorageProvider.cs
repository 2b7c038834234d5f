/*
 * Keeps MacroDto records keyed by Guid: store and update return a Guid, remove returns a bool, and
 * the getters return all records or one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Altevex.SharedCore.IPC.DTO.Results;

namespace Altevex.AltevexApplication.Abstractions;

public interface IMacroStorageProvider
{
    Task<List<MacroDto>> GetAllMacros();
    Task<MacroDto> GetMacroById(Guid id);
    Task<Guid> StoreMacro(MacroDto dto);
    Task<Guid> UpdateMacro(MacroDto dto);
    Task<bool> RemoveMacro(Guid id);
}
