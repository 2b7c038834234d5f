/*
 * Sets a key assignment through the key assignment configurator and finds it again among the
 * device's assignments. It stores, lists and removes a macro through the macro storage provider,
 * and round-trips one macro through a temporary file with a MacroManager built around an
 * import/export provider. The storage and the device are shared by the test collection, so unique
 * names and ids keep runs apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.AltevexApplication.Models.KeyAssignmentModels.Macros;
using Altevex.Infrastructure.LocalData.Storage.Macros;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.IPC.DTO.Results;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// The key tab's assignments and macros: both are kept by the background process (its device
    /// and its database), so they are read back through it.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class KeyAssignmentAndMacroTests
    {
        private readonly UiJobsFixture _fixture;

        public KeyAssignmentAndMacroTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            fixture.Output = output;
        }

        [Fact]
        public async Task An_assignment_chosen_on_the_key_tab_is_among_the_device_assignments()
        {
            var keyboard = await _fixture.DeviceId(UiJobsFixture.KeyboardPid);
            var configurator = _fixture.Services.GetRequiredService<IKeyAssignmentConfigurator>();
            // Single throws unless exactly one available preset is named NUM -.
            var numMinus = configurator.GetAvailableKeyAssignmentsForDevice(keyboard).OfType<SimplePreset>()
                .Single(assignment => assignment.FunctionName == "NUM -");

            // Button 12 on the normal layer; the lookup below uses the same pair.
            Assert.True(await configurator.ChangeKeyAssignmentConfiguration(keyboard, 12, ButtonLayers.Normal, numMinus));

            var assigned = (await configurator.GetDeviceAssignments(keyboard))
                .Single(assignment => assignment.ButtonId == 12 && assignment.Layer == ButtonLayers.Normal);
            // The cast throws InvalidCastException if the stored assignment is not a SimplePreset.
            Assert.Equal(numMinus.Code, ((SimplePreset)assigned.Assignment).Code);

            // A device the app does not list is refused.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => configurator.ChangeKeyAssignmentConfiguration(Guid.NewGuid(), 12, ButtonLayers.Normal, numMinus));
        }

        [Fact]
        public async Task A_macro_is_stored_listed_and_removed_and_macros_go_to_a_file_and_back()
        {
            var storage = _fixture.Services.GetRequiredService<IMacroStorageProvider>();
            // A fresh id, and a function name built from a new guid, keep this macro apart from
            // any that earlier runs left in the shared storage.
            var macro = new MacroDto
            {
                MacroId = Guid.NewGuid(), GroupName = "UI jobs", FunctionName = "Macro " + Guid.NewGuid().ToString("N"),
                LoopType = LoopType.Single, LoopCount = 1, LoopActions = new List<MacroKey>()
            };

            // The id that StoreMacro returns is the one listed, removed and removed again below.
            var stored = await storage.StoreMacro(macro);
            Assert.Contains(await storage.GetAllMacros(), listed => listed.MacroId == stored && listed.FunctionName == macro.FunctionName);
            Assert.True(await storage.RemoveMacro(stored));
            Assert.DoesNotContain(await storage.GetAllMacros(), listed => listed.MacroId == stored);
            // Removing it again is answered with false.
            Assert.False(await storage.RemoveMacro(stored));

            // The composition root registers no import/export (no view model calls it); made from its parts here.
            var manager = new MacroManager(ActivatorUtilities.CreateInstance<MacroImportExportProvider>(_fixture.Services));
            // A unique temp file name keeps repeated or parallel runs from reading each other's
            // export.
            var file = Path.Combine(Path.GetTempPath(), $"altevex-uijobs-macros-{Guid.NewGuid():N}.txt");
            try
            {
                manager.ExportMacros(file, new[] { new Macro { GroupName = "UI jobs", FunctionName = "Exported", LoopCount = 3 } });
                // Assert.Single fails unless the file yields exactly one macro.
                var imported = Assert.Single(manager.ImportMacros(file));
                Assert.Equal(("UI jobs", "Exported", (ushort)3), (imported.GroupName, imported.FunctionName, imported.LoopCount));
            }
            finally
            {
                // File.Delete does not throw when the file was never written, so a failing export
                // keeps its own exception.
                File.Delete(file);
            }
        }
    }
}
