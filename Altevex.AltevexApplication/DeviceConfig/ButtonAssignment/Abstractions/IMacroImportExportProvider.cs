/*
 * Reads macros from a file path into a list, and writes a sequence of macros to a file path.
 */
using System.Collections.Generic;

using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;

public interface IMacroImportExportProvider
{
    List<Macro> ImportMacroFromFile(string strFile);
    void ExportMacroToFile(string strFile, IEnumerable<Macro> list);
}
