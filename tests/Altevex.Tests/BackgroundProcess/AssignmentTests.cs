using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.BackgroundProcess.KeyAssignment.Services;
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.IPC.DTO.Results;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// The collection gives every test the one shared BackgroundProcessHost and runs the
    /// collection's tests one at a time, so plug-in state changed here is seen by the other classes
    /// unless it is restored.
    /// </summary>
    [Collection(BackgroundProcessCollection.Name)]
    public class AssignmentTests : IDisposable
    {
        /// <summary>
        /// These are the same PIDs the URLs spell as "3a56" and "3a3a"; change both together.
        /// </summary>
        private const int KeyboardPid = 0x3a56;
        private const int MousePid = 0x3a3a;

        private readonly BackgroundProcessHost _host;
        private readonly HttpClient _http;
        private readonly StandInDeviceLibrary _device;

        public AssignmentTests(BackgroundProcessHost host)
        {
            _host = host;
            // The port this host listens on (the shared port file may name another process's).
            _http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{host.Port}/") };
            // Reads back what the device library was told: macros, key data and current profile.
            _device = new StandInDeviceLibrary(host);
        }

        public void Dispose() => _http.Dispose();

        [Fact]
        public async Task Assignments_posted_for_the_keyboard_reach_the_device_and_are_read_back_from_it()
        {
            // A fresh name per run keeps this macro apart from any macro left by another run.
            var macroDto = AssignmentRuleTests.TwoStepMacro($"Lights-{Guid.NewGuid():N}");
            // The Macro endpoint answers with the new macro's id as JSON.
            var macroId = JsonConvert.DeserializeObject<Guid>(await Post("api/Macro", macroDto));
            try
            {
                // Builds the same Macro the application builds from the DTO, so its Code and
                // CreateByteData are the expected values.
                var macro = new Macro(macroDto) { ActivationType = ActivationType.OnPress };
                // One assignment per function kind on buttons 20 to 24, alternating layers, so the
                // read-back order shows each one.
                var posted = new[]
                {
                    new FunctionAssignment(20, ButtonLayers.Normal, new AssignmentFunction(KeyAssignmentHelper.CreateKeyCodeSequence((byte)AssignmentFunctionDomain.Keyboard, KeyboardCharacter.A.Code))),
                    new FunctionAssignment(21, ButtonLayers.Shift, new AssignmentFunction(new Shortcut(Modifiers.LCtrl, KeyboardCharacter.C, 0, "Edit").Code)),
                    new FunctionAssignment(22, ButtonLayers.Normal, new AssignmentFunction(new MultimediaFunction(1, "Play", 0).Code)),
                    new FunctionAssignment(23, ButtonLayers.Shift, new AssignmentFunction(unchecked((int)new SoftwareFunction(SoftwareFunctionType.OpenDesktop, "Desktop").Code))),
                    new FunctionAssignment(24, ButtonLayers.Normal, new AssignmentFunction(macro.Code, macroId.ToString())),
                };
                foreach (var assignment in posted)
                {
                    await Post("api/device/3a56/assignments", assignment);
                }

                // Filtering to 20..24 ignores whatever else the device holds. Ordering by button
                // lets the tuples compare positionally with the expected list.
                var readBack = JsonConvert.DeserializeObject<List<FunctionAssignment>>(await _http.GetStringAsync("api/device/3a56/assignments"))
                    .Where(x => x.ButtonId >= 20 && x.ButtonId <= 24)
                    .OrderBy(x => x.ButtonId)
                    .Select(x => (x.ButtonId, x.Layer, x.Function.FunctionCode, x.Function.AdditionalFunctionArgument));
                // The macro the device got for button 24 on the normal layer.
                var storedMacro = _device.Macro(KeyboardPid, 24, (int)ButtonLayers.Normal);

                // The tuples show layer Normal as 0 and Shift as 1. In the shortcut codes byte 2
                // is the modifiers and byte 1 the key: 0x06010600 is type 6, modifiers 0x01
                // (LCtrl), key 0x06.
                Assert.Equal(new[]
                {
                    // A keyboard key goes to the keyboard as a shortcut without modifiers.
                    (20, 0, 0x06000400, (string)null),
                    (21, 1, 0x06010600, null),
                    (22, 0, 0x03010000, null),
                    (23, 1, 0x0B090000, null),
                    // A macro reads back with its name, which the device got with SetMacro.
                    (24, 0, 0x07010100, macroDto.FunctionName),
                }, readBack);
                Assert.Equal((macroDto.FunctionName, macroDto.LoopCount), (storedMacro.Name, storedMacro.LoopCount));
                Assert.Equal(macro.CreateByteData(), storedMacro.Data);
            }
            finally
            {
                // Removes the macro even when an assertion failed, so runs don't pile up macros on
                // the shared host.
                await Post("api/Macro/remove", macroId);
            }
        }

        [Fact]
        public async Task A_software_function_assigned_to_the_mouse_reaches_its_device_and_its_active_profile()
        {
            // Adds the mouse next to the keyboard. The finally block plugs in the keyboard alone
            // again, restoring the state other tests expect.
            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            try
            {
                // The firmware version endpoint succeeds only once the background process knows
                // the mouse.
                await Poll.Eventually(() => _http.GetAsync("api/device/3a3a/firmwareversion"), r => r.IsSuccessStatusCode);
                // unchecked keeps the code's bit pattern if it does not fit an int, instead of
                // throwing in a checked context.
                var code = unchecked((int)new SoftwareFunction(SoftwareFunctionType.MuteMicrophone, "Mute").Code);

                await Post("api/device/3a3a/assignments", new FunctionAssignment(3, ButtonLayers.Normal, new AssignmentFunction(code)));
                // The active profile is updated after the POST returns, so this polls until button
                // 3, layer 0 carries the code.
                var inProfile = await Poll.Eventually(
                    async () => JObject.Parse(await _http.GetStringAsync("api/device/3a3a/profile/active"))["keyAssignments"]
                        .Any(x => (int)x["buttonId"] == 3 && (int)x["layer"] == 0 && (int)x["function"]["functionCode"] == code),
                    found => found);

                // The device must hold the code in the slot it reports as its current profile, not
                // just in some profile.
                Assert.Equal(code, _device.KeyData(MousePid, _device.CurrentProfile(MousePid), 3, (int)ButtonLayers.Normal));
                Assert.True(inProfile);
            }
            finally
            {
                _host.PlugIn(BackgroundProcessHost.Keyboard);
                // Waits until the mouse is gone, so the next test starts with the keyboard alone.
                await Poll.Eventually(() => _http.GetAsync("api/device/3a3a/firmwareversion"), r => !r.IsSuccessStatusCode);
            }
        }

        /// <summary>
        /// Every POST must answer 200. The body comes back as raw text for the caller to parse.
        /// </summary>
        private async Task<string> Post(string path, object body)
        {
            var response = await _http.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }
    }

    /// <summary>
    /// How HardwareAssignmentHandler turns an assignment into the firmware call, seen in the calls
    /// it makes on the device's firmware communication.
    /// </summary>
    public class AssignmentRuleTests
    {
        /// <summary>
        /// Each row gives a device family, a function code and the expected firmware call. Key data
        /// is the code unchanged: 201588736 is 0x0C040000, and 185139200 is 0x0B090000, the same
        /// code AssignmentTests reads back for OpenDesktop. In "SetShortCut 7 1 3 29" the 3 is
        /// LCtrl and LShift combined.
        /// </summary>
        public static IEnumerable<object[]> Assignments => new[]
        {
            // A keyboard key is sent to a keyboard as a shortcut without modifiers...
            new object[] { DeviceFamily.Keyboard, KeyAssignmentHelper.CreateKeyCodeSequence((byte)AssignmentFunctionDomain.Keyboard, KeyboardCharacter.A.Code), "SetShortCut 7 1 0 4" },
            // ...and to any other device as key data.
            new object[] { DeviceFamily.Mouse, KeyAssignmentHelper.CreateKeyCodeSequence((byte)AssignmentFunctionDomain.Keyboard, KeyboardCharacter.A.Code), "SetKeyData 7 201588736 1" },
            // A shortcut gives its modifiers and key (bytes 2 and 1 of the code).
            new object[] { DeviceFamily.Keyboard, new Shortcut(Modifiers.LCtrl | Modifiers.LShift, KeyboardCharacter.Z, 0, "Edit").Code, "SetShortCut 7 1 3 29" },
            // Any other function (here a software function) is key data as it is.
            new object[] { DeviceFamily.Keyboard, unchecked((int)new SoftwareFunction(SoftwareFunctionType.OpenDesktop, "Desktop").Code), "SetKeyData 7 185139200 1" },
        };

        [Theory]
        [MemberData(nameof(Assignments))]
        public async Task An_assignment_becomes_the_firmware_call_of_its_type(DeviceFamily family, int code, string expectedCall)
        {
            // No macro: the repository fake then returns null.
            var (handler, firmware) = Handler(family, null);

            // Every row uses button 7 on the Shift layer, which appears as the "7 1" at the start
            // of the expected arguments.
            await handler.SetAssignment("3a56", new FunctionAssignment(7, ButtonLayers.Shift, new AssignmentFunction(code)));

            // Exactly one firmware call is allowed. Its method name is then joined to the text
            // CallsTo records for its arguments.
            var call = Assert.Single(firmware.Calls);
            Assert.Equal(expectedCall, call.Method + " " + firmware.CallsTo(call.Method).Single());
        }

        [Fact]
        public async Task A_macro_goes_to_the_device_with_its_name_loops_and_six_bytes_per_key_action()
        {
            var dto = TwoStepMacro("Reload");
            var (handler, firmware) = Handler(DeviceFamily.Keyboard, dto);
            // The same code the application gives this macro, built the way AssignmentTests builds
            // it.
            var code = new Macro(dto) { ActivationType = ActivationType.OnPress }.Code;

            // The macro id goes as the additional argument. The repository fake returns dto for
            // any id.
            await handler.SetAssignment("3a56", new FunctionAssignment(7, ButtonLayers.Normal, new AssignmentFunction(code, dto.MacroId.ToString())));

            // key 7, layer 0, loop type 1 (Hold), activate 1 (on press), name, 3 loops, 2 actions,
            // time base 1; then per action: type (1 down, 2 up), HID code, delay (32 bits, little-endian).
            Assert.Equal(new[] { "7 0 1 1 Reload 3 2 1 01-04-14-00-00-00-02-04-2C-01-00-00" }, firmware.CallsTo("SetMacro"));
        }

        /// <summary>
        /// A new MacroId on each call. The delays 20 and 300 appear little-endian in the SetMacro
        /// bytes as 14-00-00-00 and 2C-01-00-00.
        /// </summary>
        internal static MacroDto TwoStepMacro(string functionName) => new MacroDto
        {
            MacroId = Guid.NewGuid(),
            GroupName = "Lights",
            FunctionName = functionName,
            LoopType = LoopType.Hold,
            LoopCount = 3,
            LoopActions = new List<MacroKey>
            {
                new MacroKey { ActionType = KeyActionType.KeyDown, Key = KeyboardCharacter.A, Delay = 20 },
                new MacroKey { ActionType = KeyActionType.KeyUp, Key = KeyboardCharacter.A, Delay = 300 },
            },
        };

        /// <summary>
        /// The device family in the metadata is what makes the handler choose SetShortCut or
        /// SetKeyData. The firmware fake answers 1 to Task&lt;int&gt; methods and true to the rest.
        /// The connection fake returns the metadata for GetMetadataForDevicePid and the firmware
        /// proxy for any other call.
        /// </summary>
        private static (HardwareAssignmentHandler Handler, CallRecorder<IFirmwareCommunication> Firmware) Handler(DeviceFamily family, MacroDto macro)
        {
            // PID and MainPid match the "3a56" the tests pass to SetAssignment.
            var metadata = new GenericResourceResultContainer<BackgroundServiceMetadataDto>(
                new BackgroundServiceMetadataDto { PID = "3a56", MainPid = "3a56", DeviceFamily = family }, "", "");
            var (firmware, recorder) = CallRecorder<IFirmwareCommunication>.Create((method, args) =>
                method.ReturnType == typeof(Task<int>) ? (object)Task.FromResult(1) : Task.FromResult(true));
            var (connections, _) = CallRecorder<IDeviceConnectionHandler>.Create((method, args) =>
                method.Name == nameof(IDeviceConnectionHandler.GetMetadataForDevicePid) ? (object)Task.FromResult(metadata) : Task.FromResult(firmware));
            var (macros, _) = CallRecorder<IMacroRepository>.Create((method, args) => Task.FromResult(macro));
            return (new HardwareAssignmentHandler(connections, macros, NullLogger<HardwareAssignmentHandler>.Instance), recorder);
        }
    }
}
