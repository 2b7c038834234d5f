/*
 * Runs against the shared UI jobs fixture, whose start-up listing and helpers supply the
 * plugged-in devices and their ids. The first test reads a device's configuration through the
 * application facade, and its battery and firmware through the device-information interface. The
 * second replaces the USB listing so the keyboard is unplugged, and watches
 * ConnectedDeviceAddedUiEvent for both the removal and the re-plug. It then plugs the keyboard
 * back in its finally block, so later tests in the collection still find it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.WPF.WpfApplication.UiEvents;
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// The WPF app finds the plugged-in stand-ins (USB list, metadata on disk, device library
    /// in-process), answers their configuration and state, and follows a plug-out and plug-in.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class DeviceDiscoveryTests
    {
        private readonly UiJobsFixture _fixture;

        public DeviceDiscoveryTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            // The fixture is shared across the collection, so each test class points its Output at
            // the current test's helper.
            fixture.Output = output;
        }

        [Fact]
        public async Task The_start_listing_finds_the_mouse_and_the_facade_and_the_background_process_answer_its_state()
        {
            var services = _fixture.Services;
            // DevicesDetected holds the events received since start-up; at least one of them must
            // list the mouse pid.
            Assert.Contains(_fixture.DevicesDetected.Received, detected => detected.ConnectedDevices.Contains(UiJobsFixture.MousePid));

            var application = services.GetRequiredService<IAltevexApplication>();
            // Single throws if the active profile lists the mouse twice or not at all.
            var mouse = (await application.GetActiveProfile()).ConfiguredDevices.Single(device => device.DevicePid == UiJobsFixture.MousePid);
            var configuration = await application.GetDeviceConfiguration(mouse.Id);

            Assert.Equal("Stand-in Mouse", configuration.Name.FullName);
            Assert.Equal(DeviceFamily.Mouse, configuration.Family);
            Assert.Equal("100", configuration.FirmwareInformation.CurrentFirmwareVersion);
            Assert.Equal(5, configuration.AvailableHardwareProfiles.Count());
            Assert.Equal(ConnectionStatus.Connected, configuration.ConnectionStatus);
            Assert.Equal(4, configuration.DeviceProfile.LightSettings.ConfigurationMetadata.Leds.Count());

            // Battery and firmware version as the background process reads them.
            var deviceInformation = services.GetRequiredService<IDeviceInformationInterface>();
            Assert.Equal(100, (await deviceInformation.GetPhysicalDeviceFirmwareVersion(UiJobsFixture.KeyboardPid)).Version);
            Assert.Equal(BatteryState.NoBattery, (await deviceInformation.QueryDeviceBatteryStatus(UiJobsFixture.MousePid)).State);
            // A pid the background process does not know is answered as an unknown version.
            Assert.Equal(FirmwareVersion.UnkownVersion.Version, (await deviceInformation.GetPhysicalDeviceFirmwareVersion("ffff")).Version);
        }

        [Fact]
        public async Task A_plug_out_and_a_plug_in_of_the_keyboard_reach_the_listing_and_the_UI_events()
        {
            var application = _fixture.Services.GetRequiredService<IAltevexApplication>();
            var changes = new ConcurrentQueue<DeviceOverview>();
            var addedEvent = _fixture.Services.GetRequiredService<IEventAggregator>().GetEvent<ConnectedDeviceAddedUiEvent>();
            // Kept in a variable so that the same delegate is handed to Unsubscribe in finally.
            Action<DeviceOverview> record = changes.Enqueue;
            // Delivery happens on the UI thread, not on the test's thread, hence the
            // ConcurrentQueue.
            addedEvent.Subscribe(record, ThreadOption.UIThread);
            var keyboard = await _fixture.DeviceId(UiJobsFixture.KeyboardPid);
            var pluggedOut = false;
            try
            {
                // Another vendor's device, plugged in with it, is not ours: nothing is published for it.
                _fixture.PlugIn(UiJobsFixture.Mouse, @"USB\VID_046D&PID_C077\7&1&0&3");
                // Set right after the unplug, so finally plugs the keyboard back in if any later
                // step throws.
                pluggedOut = true;
                // The removal arrives on the same added event and carries the keyboard's old id.
                var removed = await Events.WaitFor(changes, change => change.Id == keyboard);
                Assert.Equal(UiJobsFixture.KeyboardPid, removed.DevicePid);
                Assert.DoesNotContain((await application.GetActiveProfile()).ConfiguredDevices, device => device.DevicePid == UiJobsFixture.KeyboardPid);

                var added = await _fixture.PlugInKeyboard();
                pluggedOut = false;
                // A re-plugged keyboard gets a new id, so the old one that DeviceId returned no
                // longer matches.
                Assert.NotEqual(keyboard, added.Id);
                Assert.Equal(added.Id, await _fixture.DeviceId(UiJobsFixture.KeyboardPid));
                // Exactly two events arrive, in order: the removal with the old id, then the
                // addition with the new one.
                Assert.Equal(new[] { keyboard, added.Id }, changes.Select(change => change.Id));
            }
            finally
            {
                addedEvent.Unsubscribe(record);
                if (pluggedOut)
                {
                    await _fixture.PlugInKeyboard();
                }
            }
        }
    }
}
