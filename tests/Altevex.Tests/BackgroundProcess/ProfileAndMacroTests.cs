/*
 * Drives the running background process through the same HTTP clients the WPF app builds, then
 * checks each effect straight in service.db through DeviceConfigStorageContext and, for lights and
 * hardware slots, on the device library. AppClients builds one LocalServerAddressProvider for the
 * whole run from a private port file and hands it to every DeviceProfileHttpClient and
 * MacroStorageProvider it makes. ProfileTests shares a static list of created profile ids across
 * its instances so DisposeAsync can delete those no longer active, while MacroTests gives each
 * instance its own group and removes only macros under it. Both run in one xUnit collection over a
 * shared BackgroundProcessHost, so stored data and the active profile carry over from test to
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Collections;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.BackgroundProcess.LocalData;
using Altevex.BackgroundProcess.LocalData.Entities;
using Altevex.Infrastructure.IPC;
using Altevex.Infrastructure.Win64.WinServices;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.SharedCore.IPC.Contracts;
using Altevex.SharedCore.IPC.DTO.Results;
using Altevex.SharedCore.Utils;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using PortNegotiationReader = Altevex.Infrastructure.LocalData.PortNegotiationReader;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// The WPF app's clients (006) as it builds them: the server address from 006
    /// LocalServerAddressProvider over the port negotiation pipe, which is not served here, so the
    /// port comes from the port file. Other programs on this machine rewrite the shared port file,
    /// so the reader is given a port file of this host's own (same name and format) in a folder
    /// of its own. One address for the test run, as the app keeps one.
    /// </summary>
    internal static class AppClients
    {
        /// <summary>
        /// Cached for the whole run; null only until the first Address call builds it.
        /// </summary>
        private static LocalServerAddressProvider _address;

        public static LocalServerAddressProvider Address(BackgroundProcessHost host)
        {
            // Only the first call writes the port file and builds the provider; the port of any
            // host passed later is not read, which holds because the collection shares one host.
            if (_address == null)
            {
                // The host's own options supply the metadata and platform DLL paths that the copy
                // keeps.
                var options = host.Host.Services.GetRequiredService<LocalDataStorageOptions>();
                // A copy of those options with the temp path and a fresh temp subdirectory, so
                // HttpIpcOptionsPath names a file that no other program writes.
                var own = new LocalDataStorageOptions(Path.GetTempPath(), options.MetadataPath, options.PlatformDllPath, Directory.CreateTempSubdirectory("altevex-port").FullName);
                // Writes the host's port in the HttpIpcOptions JSON form the reader parses; it has
                // to be on disk before the provider first resolves the address.
                File.WriteAllText(own.HttpIpcOptionsPath, JsonConvert.SerializeObject(new HttpIpcOptions(host.Port)));
                // Provider over reader over pipe client, composed as the app composes them; every
                // client from Profiles and Macros shares this one instance.
                _address = new LocalServerAddressProvider(NullLogger<LocalServerAddressProvider>.Instance,
                    new PortNegotiationReader(own, NullLogger<PortNegotiationReader>.Instance,
                        new IpcClientBase<PortNegotiationContract>(new PipeStreamReaderWriter(), NullLogger<IpcClientBase<PortNegotiationContract>>.Instance)));
            }
            return _address;
        }

        /// <summary>
        /// Each call makes a new client with its own HttpClient; the converter is built over a
        /// KeyAssignmentCollection and UsbHidCodeLocalizer, as the client's constructor takes them.
        /// </summary>
        public static DeviceProfileHttpClient Profiles(BackgroundProcessHost host) => new DeviceProfileHttpClient(new HttpClient(),
            new FunctionAssignmentConverter(new KeyAssignmentCollection(new UsbHidCodeLocalizer())), Address(host));

        /// <summary>
        /// Macro client over the same shared address, again with a new HttpClient per call.
        /// </summary>
        public static MacroStorageProvider Macros(BackgroundProcessHost host) => new MacroStorageProvider(new HttpClient(), Address(host));
    }

    /// <summary>
    /// Profiles of the stand-in mouse (software profiles) and keyboard (hardware profile slots),
    /// through 006 DeviceProfileHttpClient, checked in service.db and on the stand-in device.
    /// </summary>
    [Collection(BackgroundProcessCollection.Name)]
    public class ProfileTests : IAsyncLifetime
    {
        /// <summary>
        /// Pid of the mouse in the form the HTTP routes take; calls to the device library take it
        /// as the number 0x3a3a.
        /// </summary>
        private const string Mouse = "3a3a";
        private readonly BackgroundProcessHost _host;
        private readonly DeviceProfileHttpClient _client;
        private readonly StandInDeviceLibrary _device;
        /// <summary>
        /// Static because xUnit builds a new instance per test: ids of profiles that were still
        /// active when their test ended stay here and are deleted by a later DisposeAsync once
        /// another profile has become active.
        /// </summary>
        private static readonly List<Guid> Created = new List<Guid>();

        public ProfileTests(BackgroundProcessHost host)
        {
            _host = host;
            _client = AppClients.Profiles(host);
            // Reads the device state the host exposes, used for the mouse's light and the
            // keyboard's hardware slots.
            _device = new StandInDeviceLibrary(host);
        }

        public Task InitializeAsync() => Task.CompletedTask;

        /// <summary>Deletes the profiles the tests created; the active one stays, as it must.</summary>
        public async Task DisposeAsync()
        {
            // Only ids still stored and not current are deleted, as the process refuses to delete
            // the active profile with 409; ToList snapshots the query so Created can be changed
            // inside the loop without breaking the enumeration.
            foreach (var profileId in Created.Where(id => Stored(Mouse).Any(r => r.ProfileId == id && !r.IsCurrentProfile)).ToList())
            {
                await _client.DeleteProfile(Mouse, profileId);
                // Ids left in the list, such as the active one, are tried again after a later
                // test.
                Created.Remove(profileId);
            }
        }

        /// <summary>
        /// A read of the active profile for a pid with nothing stored must itself create and store
        /// exactly one current record.
        /// </summary>
        [Fact]
        public async Task A_device_without_profiles_gets_an_active_one_stored_camel_case_with_string_enums()
        {
            // A pid the database has no profile for; its record is removed at the end.
            var pid = Guid.NewGuid().ToString("N")[..6];

            // This call alone has to create the profile, since nothing is stored for the new pid
            // before it.
            var active = await _client.GetActiveDeviceProfile(pid);

            // Exactly one record; a second would mean the read created more than one profile.
            var record = Assert.Single(Stored(pid));
            // The returned profile and the stored record agree on pid and id, and the record is
            // the current one.
            Assert.Equal((pid, record.ProfileId, true), (active.ProfileMetadata.DevicePid, active.ProfileMetadata.ProfileId, record.IsCurrentProfile));
            // Finding the key profileMetadata.devicePid shows the payload is stored with camelCase
            // names.
            Assert.Equal(pid, (string)JObject.Parse(record.DeviceProfile)["profileMetadata"]["devicePid"]);
            // deviceFamily is a JSON string rather than a number, so enums are stored by name.
            Assert.Equal(JTokenType.String, JObject.Parse(record.DeviceProfile)["profileMetadata"]["deviceFamily"].Type);
            // Removed straight through the context because the active profile cannot be deleted
            // through the client (409).
            await using var context = _host.Host.Services.GetRequiredService<DeviceConfigStorageContext>();
            context.Remove(record);
            await context.SaveChangesAsync();
        }

        [Fact]
        public async Task The_listed_profiles_are_the_ones_stored_for_the_device()
        {
            // Ensures the mouse has at least one profile made by this test besides whatever
            // earlier tests left.
            await NewProfile("Listed");

            var listed = (await _client.GetDeviceProfiles(Mouse)).AvailableProfiles;

            // Both sides are (id, name, active) tuples ordered by id, so the list must match the
            // table exactly, with no extra or missing profile and whatever order either source
            // gives.
            Assert.Equal(Stored(Mouse).Select(r => (r.ProfileId, r.GetDeviceProfileFromPayload().ProfileMetadata.ProfileName, r.IsCurrentProfile)).OrderBy(x => x.ProfileId),
                listed.Select(p => (p.ProfileId, p.ProfileName, p.IsActive)).OrderBy(x => x.ProfileId));
        }

        [Fact]
        public async Task A_new_profile_is_stored_active_with_its_name_and_settings_and_the_old_one_is_inactive()
        {
            // Active id before the creation, to check that it loses its current flag.
            var before = (await _client.GetActiveDeviceProfile(Mouse)).ProfileMetadata.ProfileId;

            // Blinking at intensity 0.5 gives the stored payload a setting to check beyond the
            // name.
            var created = await NewProfile("Created", Light(LightEffectType.Blinking, 0.5));

            // Single with IsCurrentProfile fails unless the new record is the one marked active.
            var stored = JObject.Parse(Stored(Mouse).Single(r => r.ProfileId == created.ProfileId && r.IsCurrentProfile).DeviceProfile);
            Assert.Equal(("Created", true), (created.ProfileName, created.IsActive));
            Assert.Equal(("Created", "Blinking"), ((string)stored["profileMetadata"]["profileName"], (string)stored["lightConfiguration"]["customLightSettings"]["effectType"]));
            // One current profile per device: the old one must have been cleared.
            Assert.False(Stored(Mouse).Single(r => r.ProfileId == before).IsCurrentProfile);
        }

        [Fact]
        public async Task A_profile_is_renamed_by_its_id()
        {
            var created = await NewProfile("Before");

            await _client.RenameProfile(Mouse, created.ProfileId, "After");

            // The rename may land after the call returns, so the stored name is polled until it
            // reads After; Poll.Eventually hands back the value that met the condition.
            Assert.Equal("After", await Poll.Eventually(
                () => Task.FromResult(Stored(Mouse).Single(r => r.ProfileId == created.ProfileId).GetDeviceProfileFromPayload().ProfileMetadata.ProfileName),
                name => name == "After"));
        }

        [Fact]
        public async Task An_inactive_profile_is_deleted()
        {
            var first = await NewProfile("Deleted");
            // Creating Kept makes it active, which leaves Deleted inactive and removable.
            await NewProfile("Kept");

            await _client.DeleteProfile(Mouse, first.ProfileId);

            // Checked at once with no polling, so the delete must be complete when the call
            // returns.
            Assert.DoesNotContain(Stored(Mouse), r => r.ProfileId == first.ProfileId);
        }

        [Fact]
        public async Task Deleting_the_active_or_an_unknown_profile_is_refused_with_409()
        {
            // The new profile is active, so deleting it must be refused.
            var active = await NewProfile("Active");

            var activeRefused = await Assert.ThrowsAsync<HttpRequestException>(() => _client.DeleteProfile(Mouse, active.ProfileId));
            // A fresh Guid that no profile has, which must get the same refusal.
            var unknownRefused = await Assert.ThrowsAsync<HttpRequestException>(() => _client.DeleteProfile(Mouse, Guid.NewGuid()));

            // The client throws HttpRequestException whose StatusCode carries the response status;
            // both must be 409 Conflict.
            Assert.Equal((HttpStatusCode.Conflict, HttpStatusCode.Conflict), (activeRefused.StatusCode, unknownRefused.StatusCode));
            // The refused delete left the active record in place and still current.
            Assert.Contains(Stored(Mouse), r => r.ProfileId == active.ProfileId && r.IsCurrentProfile);
        }

        [Fact]
        public async Task Switching_the_active_profile_stores_it_and_pushes_its_lights_to_the_mouse()
        {
            // Both devices are plugged in so the mouse exists on the device library; the test
            // plugs in the keyboard alone again at its end.
            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            // Waits until the process answers for the mouse before profiles are switched and
            // lights pushed.
            await Poll.Eventually(() => _host.Http.GetAsync("api/device/3a3a/firmwareversion"), r => r.IsSuccessStatusCode);
            // Both profiles start as Blinking at full intensity; the one made last, Breathing,
            // becomes active.
            var blinking = await NewProfile("Blinking", Light(LightEffectType.Blinking, 1));
            var breathing = await NewProfile("Breathing", Light(LightEffectType.Blinking, 1));
            // Turns the active profile, Breathing, to Breathing at 0.5, so the two profiles differ
            // in effect and in brightness.
            await _client.UpdateCurrentProfileConfiguration(Mouse, Light(LightEffectType.Breathing, 0.5));
            // The update may be applied later, so both the active id and the stored effect are
            // polled before any switch.
            await Poll.Eventually(() => _client.GetActiveDeviceProfile(Mouse), p => p.ProfileMetadata.ProfileId == breathing.ProfileId
                && Stored(Mouse).Single(r => r.IsCurrentProfile).GetDeviceProfileFromPayload().LightConfiguration.CustomLightSettings.EffectType == LightEffectType.Breathing);

            // Stored record and device are read right after each switch returns, so a switch must
            // have stored the profile and pushed its lights by then.
            await _client.SwitchProfile(Mouse, blinking.ProfileId);
            var blinkingStored = Stored(Mouse).Single(r => r.IsCurrentProfile).ProfileId;
            var blinkingOnDevice = MouseLight();
            await _client.SwitchProfile(Mouse, breathing.ProfileId);

            Assert.Equal(blinking.ProfileId, blinkingStored);
            // Intensity 1 is expected on the device as brightness 255 and 0.5 as 128, with the
            // effect as its enum number.
            Assert.Equal(((int)LightEffectType.Blinking, 255), blinkingOnDevice);
            Assert.Equal(breathing.ProfileId, Stored(Mouse).Single(r => r.IsCurrentProfile).ProfileId);
            Assert.Equal(((int)LightEffectType.Breathing, 128), MouseLight());
            _host.PlugIn(BackgroundProcessHost.Keyboard);
        }

        [Fact]
        public async Task The_keyboard_switches_its_hardware_profile_slot_and_both_are_read_from_the_device()
        {
            // Slot count and current slot are read by the process from the keyboard 3a56.
            var count = await _client.GetHardwareProfileCount("3a56");
            var before = await _client.GetActiveHardwareProfile("3a56");

            // Moves to the next slot with wrap-around: with 3 slots and slot 2 active, (2 + 1) % 3
            // gives slot 0.
            await _client.SwitchToHardwareProfile("3a56", (before + 1) % count);
            var after = await _client.GetActiveHardwareProfile("3a56");
            // The device library's own slot, read with the pid as a number, confirms that the
            // switch reached the keyboard.
            var onDevice = _device.CurrentProfile(0x3a56);
            // Restores the original slot before asserting, so a failed assertion still leaves the
            // keyboard as it was.
            await _client.SwitchToHardwareProfile("3a56", before);

            // The count the process reports must equal the device's own.
            Assert.Equal(_device.ProfileCount(0x3a56), count);
            Assert.Equal(((before + 1) % count, (before + 1) % count), (after, onDevice));
        }

        [Fact]
        public async Task A_configuration_update_replaces_the_settings_of_the_active_profile()
        {
            // One update carries lights, a three-band flat equalizer and an assignment, to check
            // they are all replaced together.
            var update = Light(LightEffectType.Breathing, 0.5);
            update.Equalizer = FlatEqualizer();
            // Button 3 on the EasyShift layer gets the function code 0x06000104.
            update.Assignments = new[] { new FunctionAssignment(3, ButtonLayers.EasyShift, new AssignmentFunction(0x06000104)) };

            await _client.UpdateCurrentProfileConfiguration(Mouse, update);

            // The raw JSON of the active profile endpoint is polled until an assignment with that
            // function code appears.
            var profile = await Poll.Eventually(() => _host.Http.GetStringAsync("api/device/3a3a/profile/active"),
                json => JObject.Parse(json)["keyAssignments"].Any(a => (int)a["function"]["functionCode"] == 0x06000104));
            var stored = JObject.Parse(Stored(Mouse).Single(r => r.IsCurrentProfile).DeviceProfile);
            // The equalizer sent had three bands, so three come back.
            Assert.Equal(3, JObject.Parse(profile)["equalizer"]["bands"].Count());
            Assert.Equal("Breathing", (string)stored["lightConfiguration"]["customLightSettings"]["effectType"]);
            // Assignments are stored as a dictionary keyed by button and layer number; button 3 on
            // EasyShift is expected under "(3, 1)".
            Assert.Equal(0x06000104, (int)stored["assignmentConfiguration"]["functionAssignments"]["(3, 1)"]["function"]["functionCode"]);
        }

        [Fact]
        public async Task An_equalizer_band_change_is_applied_to_the_active_profile()
        {
            // A flat three-band equalizer makes band index 2 exist at gain 0 before the change.
            await NewProfile("Equalizer", new DeviceProfileConfigurationUpdateDto { Equalizer = FlatEqualizer() });

            await _client.UpdateEqualizerBandConfiguration(Mouse, new OutputEqConfiguration(2, 4.5));

            // Polled until band 2 is no longer 0, as the change may be applied after the call
            // returns.
            var profile = await Poll.Eventually(() => _client.GetActiveDeviceProfile(Mouse), p => p.Equalizer.Bands[2].GainValue != 0);
            Assert.Equal((2, 4.5), (profile.Equalizer.Bands[2].BandIndex, profile.Equalizer.Bands[2].GainValue));
        }

        [Fact]
        public async Task An_equalizer_state_change_is_applied_to_the_active_profile()
        {
            // Starts from an inactive flat equalizer so that turning it on is a visible change.
            await NewProfile("Equalizer off", new DeviceProfileConfigurationUpdateDto { Equalizer = FlatEqualizer() });

            await _client.UpdateEqualizerActiveState(Mouse, true);

            Assert.True((await Poll.Eventually(() => _client.GetActiveDeviceProfile(Mouse), p => p.Equalizer.IsActive)).Equalizer.IsActive);
        }

        [Fact]
        public async Task Queued_changes_are_applied_in_the_order_they_were_sent()
        {
            var created = await NewProfile("Queued");

            // Five changes follow, two overwriting earlier ones: band 1 goes to 2 then to -3, and
            // the equalizer on then off.
            await _client.UpdateCurrentProfileConfiguration(Mouse, new DeviceProfileConfigurationUpdateDto { Equalizer = FlatEqualizer() });
            await _client.UpdateEqualizerBandConfiguration(Mouse, new OutputEqConfiguration(1, 2));
            await _client.UpdateEqualizerActiveState(Mouse, true);
            await _client.UpdateEqualizerBandConfiguration(Mouse, new OutputEqConfiguration(1, -3));
            await _client.UpdateEqualizerActiveState(Mouse, false);
            // The rename goes last, so once the new name shows, every earlier change should
            // already be applied if the queue keeps order.
            await _client.RenameProfile(Mouse, created.ProfileId, "Queued last");

            var profile = await Poll.Eventually(() => _client.GetActiveDeviceProfile(Mouse), p => p.ProfileMetadata.ProfileName == "Queued last");
            // Out of order, band 1 could read 2 or the equalizer could stay on; in order only -3
            // and off remain.
            Assert.Equal((-3d, false), (profile.Equalizer.Bands[1].GainValue, profile.Equalizer.IsActive));
        }

        /// <summary>
        /// Creates a mouse profile, which becomes the active one, and records its id for cleanup.
        /// </summary>
        private async Task<DeviceProfileReference> NewProfile(string name, DeviceProfileConfigurationUpdateDto update = null)
        {
            // As the app does, the active profile is read (and made, on a fresh database) first.
            await _client.GetActiveDeviceProfile(Mouse);
            var created = await _client.CreateNewProfile(Mouse, new CreateProfileCommandDto(name, update ?? new DeviceProfileConfigurationUpdateDto()));
            // Recorded before any assertion can fail, so DisposeAsync can still delete it.
            Created.Add(created.ProfileId);
            return created;
        }

        /// <summary>
        /// Reads every record for the pid from service.db through a fresh untracked context, so
        /// each call sees what the process has written by then.
        /// </summary>
        private ConfigurationProfileRecord[] Stored(string pid)
        {
            using var context = _host.Host.Services.GetRequiredService<DeviceConfigStorageContext>();
            return context.DeviceProfiles.AsNoTracking().Where(r => r.DevicePid == pid).ToArray();
        }

        /// <summary>
        /// Reads the mouse's current hardware slot from the device library, then the light effect
        /// and brightness held in that slot.
        /// </summary>
        private (int effect, int brightness) MouseLight()
        {
            var slot = _device.CurrentProfile(0x3a3a);
            return (_device.LightEffect(0x3a3a, slot), _device.LightBrightness(0x3a3a, slot));
        }

        /// <summary>
        /// Update that sets only lights: standard mode, the given effect at speed 0.5, and the
        /// given intensity with the second IlluminationIntensity argument true.
        /// </summary>
        private static DeviceProfileConfigurationUpdateDto Light(LightEffectType effect, double intensity) => new DeviceProfileConfigurationUpdateDto
        {
            LightConfiguration = new DeviceLightConfiguration(LightConfigMode.Standard, new CustomLightSettings { EffectType = effect, EffectSpeed = 0.5 }, new IlluminationIntensity(intensity, true))
        };

        /// <summary>
        /// Inactive equalizer with bands 0, 1 and 2 at gain 0 and a default sound boost.
        /// </summary>
        private static EqualizerConfiguration FlatEqualizer() => new EqualizerConfiguration(false,
            Enumerable.Range(0, 3).ToDictionary(i => i, i => new EqualizerBand(i, 0)), new SoundBoostConfiguration());
    }

    /// <summary>
    /// Macros through 006 MacroStorageProvider, checked in the MacroRecords table of service.db.
    /// </summary>
    [Collection(BackgroundProcessCollection.Name)]
    public class MacroTests : IAsyncLifetime
    {
        private readonly BackgroundProcessHost _host;
        private readonly MacroStorageProvider _client;
        /// <summary>
        /// Unique per test because xUnit makes one instance per test; the Guid's N form is 32 hex
        /// digits and the first 8 are kept.
        /// </summary>
        private readonly string _group = "Tests " + Guid.NewGuid().ToString("N")[..8];

        public MacroTests(BackgroundProcessHost host)
        {
            _host = host;
            _client = AppClients.Macros(host);
        }

        public Task InitializeAsync() => Task.CompletedTask;

        /// <summary>Removes the macros a test stored.</summary>
        public async Task DisposeAsync()
        {
            // Stored is materialized with ToArray before the loop, so removing macros does not
            // disturb it; removal goes through the client as the app's would.
            foreach (var record in Stored())
            {
                await _client.RemoveMacro(record.Id);
            }
        }

        [Fact]
        public async Task A_stored_macro_is_kept_under_group_and_function_name_with_its_id()
        {
            // StoreMacro returns the id the process assigns.
            var id = await _client.StoreMacro(Macro("Reload"));

            var record = Assert.Single(Stored());
            // The record's name joins group and function with a slash, here _group + "/Reload".
            Assert.Equal((id, _group + "/Reload"), (record.Id, record.Name));
            // MacroData keeps the macro as JSON with PascalCase names, carrying the same id.
            Assert.Equal(id, (Guid)JObject.Parse(record.MacroData)["MacroId"]);
        }

        [Fact]
        public async Task The_macro_list_holds_the_stored_macros()
        {
            var first = await _client.StoreMacro(Macro("First"));
            var second = await _client.StoreMacro(Macro("Second"));

            // GetAllMacros returns macros of every group, so the list is cut down to this test's
            // group.
            var listed = (await _client.GetAllMacros()).Where(m => m.GroupName == _group);

            // Ordered by function name, First before Second, so the listed order does not matter.
            Assert.Equal(new[] { (first, "First"), (second, "Second") }, listed.Select(m => (m.MacroId, m.FunctionName)).OrderBy(x => x.FunctionName));
        }

        [Fact]
        public async Task A_macro_is_read_back_by_its_id_with_its_actions()
        {
            var id = await _client.StoreMacro(Macro("Jump"));

            var macro = await _client.GetMacroById(id);

            // Every scalar field survives the round trip, LoopCount as the ushort 2.
            Assert.Equal((id, _group, "Jump", LoopType.Hold, (ushort)2), (macro.MacroId, macro.GroupName, macro.FunctionName, macro.LoopType, macro.LoopCount));
            // Both actions come back in order, with key code 0x15 for KeyboardCharacter.R and
            // delays 30 and 0.
            Assert.Equal(new[] { (KeyActionType.KeyDown, (byte)0x15, 30u), (KeyActionType.KeyUp, (byte)0x15, 0u) },
                macro.LoopActions.Select(k => (k.ActionType, k.Key.Code, k.Delay)));
        }

        [Fact]
        public async Task An_updated_macro_is_stored_under_its_new_name()
        {
            var macro = Macro("Crouch");
            // The stored id is put on the DTO so the update targets the same record.
            macro.MacroId = await _client.StoreMacro(macro);
            macro.FunctionName = "Slide";

            // UpdateMacro returns the macro's id.
            var updated = await _client.UpdateMacro(macro);

            var record = Assert.Single(Stored());
            // Still one record with the same id, now named after Slide: the update renames the
            // record rather than adding one.
            Assert.Equal((macro.MacroId, macro.MacroId, _group + "/Slide"), (updated, record.Id, record.Name));
            Assert.Equal("Slide", (string)JObject.Parse(record.MacroData)["FunctionName"]);
        }

        [Fact]
        public async Task A_removed_macro_is_gone_and_removing_it_again_reports_false()
        {
            var id = await _client.StoreMacro(Macro("Dash"));

            var removed = await _client.RemoveMacro(id);
            // The second removal finds nothing and returns false instead of throwing.
            var removedAgain = await _client.RemoveMacro(id);

            Assert.Equal((true, false), (removed, removedAgain));
            Assert.Empty(Stored());
        }

        [Fact]
        public async Task A_macro_name_already_taken_is_refused()
        {
            await _client.StoreMacro(Macro("Taken"));

            // Same group and function means the same record name; the process answers 500 and the
            // client throws.
            var refused = await Assert.ThrowsAsync<HttpRequestException>(() => _client.StoreMacro(Macro("Taken")));

            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            // The refused store added nothing.
            Assert.Single(Stored());
        }

        /// <summary>
        /// Macro in this test's group: a hold loop with count 2, R down with delay 30, then R up
        /// with delay 0.
        /// </summary>
        private MacroDto Macro(string function) => new MacroDto
        {
            GroupName = _group,
            FunctionName = function,
            LoopType = LoopType.Hold,
            LoopCount = 2,
            LoopActions = new List<MacroKey>
            {
                new MacroKey { ActionType = KeyActionType.KeyDown, Key = KeyboardCharacter.R, Delay = 30 },
                new MacroKey { ActionType = KeyActionType.KeyUp, Key = KeyboardCharacter.R, Delay = 0 }
            }
        };

        /// <summary>
        /// Records whose name starts with this group and a slash; the slash keeps out a group whose
        /// name merely begins with this one.
        /// </summary>
        private Altevex.BackgroundProcess.KeyAssignment.Macros.MacroDBRecord[] Stored()
        {
            using var context = _host.Host.Services.GetRequiredService<DeviceConfigStorageContext>();
            return context.MacroRecords.AsNoTracking().Where(r => r.Name.StartsWith(_group + "/")).ToArray();
        }
    }
}
