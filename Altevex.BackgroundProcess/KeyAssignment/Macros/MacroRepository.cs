/*
 * Stores macros in the local database as rows that hold an id, a name built from the macro's
 * function and group, and the whole macro serialized as JSON text. The single store, update and
 * remove calls save at once. The batch methods look up each macro by id, stage inserts, updates or
 * removals, and then save once at the end, so one SaveChangesAsync commits the whole batch. Reads
 * deserialize the JSON back into macro objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.LocalData;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.IPC.DTO.Results;
using Newtonsoft.Json;

namespace Altevex.BackgroundProcess.KeyAssignment.Macros
{
    /// <summary>
    /// Row shape for a stored macro; every macro field other than these lives only inside the
    /// MacroData JSON.
    /// </summary>
    public class MacroDBRecord
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string MacroData { get; set; }
    }

    public class MacroRepository : IMacroRepository
    {
        private readonly DeviceConfigStorageContext _dbContext;
        private readonly ILogger<MacroRepository> _logger;

        public MacroRepository(DeviceConfigStorageContext dbContext, ILogger<MacroRepository> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public async Task<Guid> StoreMacro(MacroDto dto)
        {
            // A fresh id is written into the DTO before serializing, so the stored JSON carries
            // the same id as the row key.
            var macroId = Guid.NewGuid();
            dto.MacroId = macroId;
            var newRecord = new MacroDBRecord
            {
                Id = macroId,
                Name = dto.CreateMacroNameFromFunctionAndGroup(),
                MacroData = JsonConvert.SerializeObject(dto, Formatting.None),
            };
            _dbContext.Add(newRecord);

            await _dbContext.SaveChangesAsync();
            return newRecord.Id;
        }

        public async Task StoreMacros(IEnumerable<MacroDto> dtoMacros)
        {
            foreach (var dto in dtoMacros)
            {
                // Rows are matched by MacroId. A DTO whose id is not found is inserted under that
                // id, so the batch acts as an upsert.
                var existingRecord = await _dbContext.MacroRecords.SingleOrDefaultAsync(b => b.Id == dto.MacroId);

                if (existingRecord != null)
                {
                    existingRecord.Name = dto.CreateMacroNameFromFunctionAndGroup();
                    existingRecord.MacroData = JsonConvert.SerializeObject(dto, Formatting.None);
                    _dbContext.Update(existingRecord);
                }
                else
                {
                    var newRecord = new MacroDBRecord
                    {
                        Id = dto.MacroId,
                        Name = dto.CreateMacroNameFromFunctionAndGroup(),
                        MacroData = JsonConvert.SerializeObject(dto, Formatting.None),
                    };
                    _dbContext.Add(newRecord);
                }
            }
            await _dbContext.SaveChangesAsync();
        }

        public async Task<Guid> UpdateMacro(MacroDto dto)
        {
            var record = await _dbContext.MacroRecords.SingleOrDefaultAsync(b => b.Id == dto.MacroId);
            if (record == null)
            {
                // Unlike StoreMacros, an unknown id is an error here rather than an insert.
                throw new ArgumentException($"No Macro with the given Id {dto.MacroId} could be found");
            }

            record.Name = dto.CreateMacroNameFromFunctionAndGroup();
            record.MacroData = JsonConvert.SerializeObject(dto, Formatting.None);
            _dbContext.Update(record);
            await _dbContext.SaveChangesAsync();
            return record.Id;
        }

        public async Task<bool> RemoveMacro(Guid id)
        {
            // Returns false instead of throwing when no row has the id, and saves only when a row
            // was actually removed.
            var record = await _dbContext.MacroRecords.SingleOrDefaultAsync(b => b.Id == id);
            if (record != null)
            {
                _dbContext.Remove(record);
                await _dbContext.SaveChangesAsync();
                return true;
            }
            else
            {
                return false;
            }
        }

        public async Task RemoveMacros(IEnumerable<MacroDto> existingMacros)
        {
            foreach (var item in existingMacros)
            {
                // Macros with no matching row are skipped without error.
                var existingRecord = await _dbContext.MacroRecords.SingleOrDefaultAsync(b => b.Id == item.MacroId);
                if (existingRecord != null)
                {
                    _dbContext.Remove(existingRecord);
                }
            }
            await _dbContext.SaveChangesAsync();
        }

        public async Task<MacroDto> GetMacroById(Guid uID)
        {
            var record = await _dbContext.MacroRecords.SingleOrDefaultAsync(b => b.Id == uID);
            if (record == null)
            {
                // A missing id yields null rather than an exception.
                return null;
            }

            var macroDto = JsonConvert.DeserializeObject<MacroDto>(record.MacroData);
            // The id comes from the row key rather than from the JSON; the other fields come from
            // the deserialized copy.
            return new MacroDto
            {
                MacroId = record.Id,
                GroupName = macroDto.GroupName,
                FunctionName = macroDto.FunctionName,
                LoopType = macroDto.LoopType,
                LoopCount = macroDto.LoopCount,
                LoopActions = new List<MacroKey>(macroDto.LoopActions)
            };
        }

        public async Task<IEnumerable<MacroDto>> GetAllMacros()
        {
            var records = await _dbContext.MacroRecords.ToListAsync();
            // Unlike GetMacroById, the ids here come from the stored JSON. The Select is deferred,
            // so deserialization runs again each time the result is enumerated.
            return records.Select(x => JsonConvert.DeserializeObject<MacroDto>(x.MacroData));
        }
    }
}
