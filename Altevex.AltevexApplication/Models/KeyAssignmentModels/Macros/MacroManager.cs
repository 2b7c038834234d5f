/*
 * Hands macro import and export to the injected IMacroImportExportProvider, using the file path
 * the caller gives. This class adds no checks of its own, so file format, parsing and errors are
 * left to that provider.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Macros;

public class MacroManager
{
    private IMacroImportExportProvider _macroProvider;

    public MacroManager(IMacroImportExportProvider macroProvider)
    {
        _macroProvider = macroProvider;
    }

    public List<Macro> ImportMacros(string strFile)
    {
        return _macroProvider.ImportMacroFromFile(strFile);
    }

    public void ExportMacros(string strFile, IEnumerable<Macro> list)
    {
        _macroProvider.ExportMacroToFile(strFile, list);
    }
}
