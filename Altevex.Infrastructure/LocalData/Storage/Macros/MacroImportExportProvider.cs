/*
 * Imports and exports macros as a line-per-macro JSON text file, where each line holds one
 * complete serialized macro.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;
using Altevex.SharedCore.Entities.KeyAssignment;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Altevex.Infrastructure.LocalData.Storage.Macros
{
    /// <summary>
    /// Service to Import and Export Macros
    /// </summary>
    public class MacroImportExportProvider : IMacroImportExportProvider
    {
        /// <inheritdoc />
        public List<Macro> ImportMacroFromFile(string strFile)
        {
            var macroList = new List<Macro>();
            // Lines are read lazily; a line that is not valid macro JSON throws and nothing is
            // returned.
            IEnumerable<string> lines = System.IO.File.ReadLines(strFile);

            foreach (var line in lines)
            {
                var macro = JsonConvert.DeserializeObject<Macro>(line);
                macroList.Add(macro);
            }

            return macroList;
        }

        /// <inheritdoc />
        public void ExportMacroToFile(string strFile, IEnumerable<Macro> list)
        {
            List<string> strContentList = new List<string>();
            foreach (var macro in list)
            {
                // Formatting.None keeps each macro on a single line, which the importer relies on
                // to split records.
                string content = JsonConvert.SerializeObject(macro, Formatting.None);
                strContentList.Add(content);
            }
            // An empty list writes nothing, so no file is created and an existing file is left
            // unchanged.
            if (strContentList.Count > 0)
            {
                System.IO.File.WriteAllLines(strFile, strContentList);
            }
        }
    }
}
