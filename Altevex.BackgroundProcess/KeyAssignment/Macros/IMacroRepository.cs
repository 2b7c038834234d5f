/*
 * Async store of MacroDto records keyed by Guid, supporting single and batch storing, updates,
 * removal and lookup; StoreMacro and UpdateMacro return a Guid.
 */
using Altevex.SharedCore.IPC.DTO.Results;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.KeyAssignment.Macros
{
    public interface IMacroRepository
    {
        Task<Guid> StoreMacro(MacroDto newRecord);

        Task StoreMacros(IEnumerable<MacroDto> newRecords);

        Task<Guid> UpdateMacro(MacroDto newRecord);

        /// <summary>
        /// Removal of a single macro reports success as a bool.
        /// </summary>
        Task<bool> RemoveMacro(Guid id);

        /// <summary>
        /// Batch removal takes the DTOs themselves rather than their Guid ids.
        /// </summary>
        Task RemoveMacros(IEnumerable<MacroDto> existingMacros);

        Task<MacroDto> GetMacroById(Guid uId);

        Task<IEnumerable<MacroDto>> GetAllMacros();
    }
}
