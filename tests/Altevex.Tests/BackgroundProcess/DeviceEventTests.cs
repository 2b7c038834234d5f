/*
 * Drives the shared running host through device reports, its command channel and HTTP, and watches
 * the results where the WPF app would: its SignalR status and wheel clients, its activation and
 * lifetime HTTP clients, and the device connection handler. Apart from the lifetime test with a
 * recorded provider, the app's clients reach the host through AddressProvider, which agrees the
 * host's port through the port file first. Tests that plug in the mouse restore the keyboard-only
 * list in a finally block. Each awaited push passes through a filter on PID and value, so pushes
 * caused by other tests are passed over.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceCallback;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.BackgroundProcess.Metadata;
using Altevex.Infrastructure.IPC;
using Altevex.Infrastructure.LocalData;
using Altevex.Infrastructure.SignalRClients;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.IPC.Contracts;
using Altevex.SharedCore.IPC.DTO.Commands;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.SharedCore.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;
using StorageOptions = Altevex.SharedCore.Entities.LocalDataStorageOptions;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// What the device reports reaches the UI: the stand-in device raises its 8-byte callback in
    /// the running host, and the WPF app's SignalR clients (006, on the address the port file
    /// gives) receive the push. Device activation and the client lifetime, through the WPF app's
    /// HTTP clients, seen on the device connection handler.
    /// </summary>
    [Collection(BackgroundProcessCollection.Name)]
    public class DeviceEventTests
    {
        /// <summary>
        /// Upper bound on each wait for a push; WaitAsync throws TimeoutException once it passes,
        /// so a push that never comes fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly BackgroundProcessHost _host;
        private readonly HttpClient _http;

        /// <summary>
        /// xUnit passes the collection's single BackgroundProcessHost, so each test sees the
        /// devices, slots and assignments that earlier tests left behind.
        /// </summary>
        public DeviceEventTests(BackgroundProcessHost host)
        {
            _host = host;
            // The host's own address: the port file may name another background process by now.
            _http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{host.Port}/") };
        }

        [Fact]
        public async Task A_profile_switch_on_the_device_reaches_the_status_client_as_a_hardware_slot()
        {
            var before = int.Parse(await _http.GetStringAsync("api/device/3a56/profile/hardwareactive"));
            // The slot after the current one, wrapping round: with slot 4 of 5 active, (4 + 1) % 5
            // gives slot 0, so the target always exists and, when there is more than one slot,
            // differs from the current one.
            var slot = (before + 1) % int.Parse(await _http.GetStringAsync("api/device/3a56/profile/slotcount"));
            var message = new TaskCompletionSource<ProfileChangeSignalRMessage>();
            // The client starts before the report is sent, so its push cannot be missed; the
            // filter completes only for 3a56 and this slot.
            await StartStatusClient(profile: m => { if (m.Pid == "3a56" && m.ProfileSlot == slot) message.TrySetResult(m); });

            // The slot travels in the fourth byte. The active slot is read back before the second
            // report restores the earlier one, which leaves the keyboard where later tests expect
            // it.
            _host.Report(0x3a56, 0x03, 0, 0x20, (byte)slot, 0, 0, 0, 0);
            var received = await message.Task.WaitAsync(Wait);
            var active = int.Parse(await _http.GetStringAsync("api/device/3a56/profile/hardwareactive"));
            _host.Report(0x3a56, 0x03, 0, 0x20, (byte)before, 0, 0, 0, 0);

            // A switch made on the device arrives without a profile id and is flagged as a
            // hardware switch.
            Assert.Equal((null, true), (received.ProfileId, received.IsHardwareProfileSwitch));
            Assert.Equal(slot, active);
        }

        [Fact]
        public async Task A_dpi_level_change_on_the_device_reaches_the_status_client()
        {
            var message = new TaskCompletionSource<DpiLevelChangeSignalRMessage>();
            await StartStatusClient(dpi: m => { if (m.Pid == "3a56" && m.DpiLevel == 3) message.TrySetResult(m); });

            // DPI level 3 travels in the fourth byte; pushes carrying other levels do not complete
            // the filter.
            _host.Report(0x3a56, 0x03, 0, 0xB0, 3, 0, 0, 0, 0);

            Assert.Equal(3, (await message.Task.WaitAsync(Wait)).DpiLevel);
        }

        [Fact]
        public async Task A_link_lost_and_back_reaches_the_status_client_and_the_process_goes_on()
        {
            var lost = new TaskCompletionSource<ConnectionStatusChangeSignalRMessage>();
            var back = new TaskCompletionSource<ConnectionStatusChangeSignalRMessage>();
            var dpiAfter = new TaskCompletionSource<DpiLevelChangeSignalRMessage>();
            // One handler serves both states: a Connected push for 3a56 completes back, and any
            // other status for 3a56 completes lost.
            await StartStatusClient(connection: m =>
            {
                if (m.Pid == "3a56") (m.Status == ConnectionStatus.Connected ? back : lost).TrySetResult(m);
            }, dpi: m => { if (m.Pid == "3a56" && m.DpiLevel == 1) dpiAfter.TrySetResult(m); });

            // The two link reports differ only in their sixth byte. Each push is awaited before
            // the next report goes out, so lost and back cannot arrive in the wrong order.
            _host.Report(0x3a56, 0xE6, 0, 0x04, 0, 0x00, 0, 0, 0);
            await lost.Task.WaitAsync(Wait);
            // The link-up asks the Windows audio layer for the device's audio, which fails here.
            _host.Report(0x3a56, 0xE6, 0, 0x04, 0, 0x01, 0, 0, 0);
            await back.Task.WaitAsync(Wait);
            // A DPI report handled after the link returns, followed by a firmware version read
            // over HTTP, shows the process still serves the device after the failing audio step.
            _host.Report(0x3a56, 0x03, 0, 0xB0, 1, 0, 0, 0, 0);
            await dpiAfter.Task.WaitAsync(Wait);

            Assert.Equal("100", (string)JObject.Parse(await _http.GetStringAsync("api/device/3a56/firmwareversion"))["version"]);
        }

        [Fact]
        public async Task A_link_report_for_a_pid_the_process_does_not_know_leaves_the_later_reports_handled()
        {
            var dpiAfter = new TaskCompletionSource<DpiLevelChangeSignalRMessage>();
            await StartStatusClient(dpi: m => { if (m.Pid == "3a56" && m.DpiLevel == 2) dpiAfter.TrySetResult(m); });

            // The event for PID ffff is written straight into the command channel, without going
            // through a device report. The DPI report that follows must then still be handled
            // after it.
            await _host.Host.Services.GetRequiredService<ICommandChannelWriter<DeviceStatusChangedEvent>>()
                .WriteAsync(new DeviceStatusChangedEvent("ffff", CallbackActionType.ConnectionStatus, ConnectionValue.Connected, null, null));
            _host.Report(0x3a56, 0x03, 0, 0xB0, 2, 0, 0, 0, 0);

            Assert.Equal(2, (await dpiAfter.Task.WaitAsync(Wait)).DpiLevel);
        }

        [Fact]
        public async Task New_metadata_for_a_device_is_kept_and_the_device_answers_through_a_new_communication()
        {
            // Assert.Same shows the handler keeps the exact object it was given. The firmware
            // version read over HTTP shows the device answers after the update.
            var handler = _host.Host.Services.GetRequiredService<IDeviceConnectionHandler>();
            var newMetadata = (await _host.Host.Services.GetRequiredService<IDeviceResourceReader<BackgroundServiceMetadataDto>>().ReadKnownDeviceResources())
                .Single(device => device.Resource.PID == "3a56");

            await handler.UpdateDeviceMetadata(newMetadata);

            Assert.Same(newMetadata, await handler.GetMetadataForDevicePid("3a56"));
            Assert.Equal("100", (string)JObject.Parse(await _http.GetStringAsync("api/device/3a56/firmwareversion"))["version"]);
        }

        [Fact]
        public async Task A_wheel_turn_reaches_the_wheel_client_with_the_function_assigned_to_the_wheel()
        {
            var message = new TaskCompletionSource<EncoderWheelSignalRMessage>();
            // The wheel client starts before the mouse is plugged in, so its push for 3a3a cannot
            // be missed.
            var client = new EncoderWheelSignalRClient(await AddressProvider());
            await client.Start(m => { if (m.Pid == "3a3a") message.TrySetResult(m); }, CancellationToken.None);
            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            try
            {
                // The watcher sees the new device list only on its next look, so the test polls
                // until the mouse answers over HTTP.
                await Poll.Eventually(() => _http.GetAsync("api/device/3a3a/firmwareversion"), r => r.IsSuccessStatusCode);
                // Button 0 on the standard layer is the wheel; function: software group 11, bass boost.
                var bassBoost = ((IKeyAssignment)new SoftwareFunction(SoftwareFunctionType.BassBoostLevel, "Bass Boost")).Code;
                // Button 0, layer 0, with the bass boost code, in the JSON shape the Assignments
                // endpoint takes; the doubled braces are escapes in the interpolated string.
                var assignment = $"{{\"ButtonId\":0,\"Layer\":0,\"Function\":{{\"FunctionCode\":{bassBoost}}}}}";
                var assigned = await _http.PostAsync("api/device/3a3a/Assignments", new StringContent(assignment, Encoding.UTF8, "application/json"));
                // Polls until the active profile lists the assignment, so the wheel report below
                // is handled with the assignment already in place.
                await Poll.Eventually(() => _http.GetStringAsync("api/device/3a3a/profile/active"),
                    p => ((JArray)JObject.Parse(p)["keyAssignments"]).Any(a => (int)a["buttonId"] == 0 && (int)a["layer"] == 0 && (int)a["function"]["functionCode"] == bassBoost));

                // The wheel report for 3a3a; its push must carry the type of the function assigned
                // above.
                _host.Report(0x3a3a, 0xE2, 0, 0, 0, 0x01, 0, 0, 0);
                var received = await message.Task.WaitAsync(Wait);

                // The POST status is checked only after the push, so a failed assignment shows
                // here and not as a timeout.
                assigned.EnsureSuccessStatusCode();
                Assert.Equal(SoftwareFunctionType.BassBoostLevel, received.Type);
            }
            finally
            {
                // Restores the keyboard-only list that other tests start from, even when an
                // assertion fails.
                _host.PlugIn(BackgroundProcessHost.Keyboard);
            }
        }

        [Fact]
        public async Task Activation_off_drops_the_device_and_ignores_its_usb_events_until_on()
        {
            var activation = new UsbDeviceHandlingActiveStateClient(new HttpClient(), NullLogger<UsbDeviceHandlingActiveStateClient>.Instance, await AddressProvider());
            var handler = _host.Host.Services.GetRequiredService<IDeviceConnectionHandler>();
            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            try
            {
                // Waits for the mouse to be found before its handling is turned off.
                var pluggedIn = await Eventually(handler, available => available);

                var off = await activation.Set("3a3a", false);
                // Read at once, without polling: the device must already be gone when the off call
                // returns.
                var droppedWhenOff = !await Available(handler);
                await Replug(ignored: true);
                var backWhileOff = await Available(handler);
                var on = await activation.Set("3a3a", true);
                await Replug(ignored: false);
                var backWhenOn = await Eventually(handler, available => available);

                // All steps are checked in one tuple so a failure shows every result: mouse found,
                // off accepted, mouse dropped, replug ignored, on accepted, replug handled.
                Assert.Equal((true, true, true, false, true, true), (pluggedIn, off, droppedWhenOff, backWhileOff, on, backWhenOn));
            }
            finally
            {
                _host.PlugIn(BackgroundProcessHost.Keyboard);
            }
        }

        [Fact]
        public async Task A_client_shutdown_turns_the_devices_on_again_and_its_startup_does_not()
        {
            var provider = await AddressProvider();
            var activation = new UsbDeviceHandlingActiveStateClient(new HttpClient(), NullLogger<UsbDeviceHandlingActiveStateClient>.Instance, provider);
            var lifetime = new ClientLifetimeHttpClient(new HttpClient(), NullLogger<ClientLifetimeHttpClient>.Instance, provider);
            var handler = _host.Host.Services.GetRequiredService<IDeviceConnectionHandler>();
            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            try
            {
                await Eventually(handler, available => available);
                // Handling of the mouse starts out off, so each lifetime message can be judged by
                // whether it turns handling on again.
                await activation.Set("3a3a", false);

                var startup = await lifetime.Set(ClientLifetime.StartupSuccessful);
                await Replug(ignored: true);
                var backAfterStartup = await Available(handler);
                var shutdown = await lifetime.Set(ClientLifetime.Shutdown);
                await Replug(ignored: false);
                var backAfterShutdown = await Eventually(handler, available => available);

                // Startup leaves the mouse ignored, hence false; shutdown turns handling on again,
                // so the replug after it finds the mouse.
                Assert.Equal((true, false, true, true), (startup, backAfterStartup, shutdown, backAfterShutdown));
            }
            finally
            {
                _host.PlugIn(BackgroundProcessHost.Keyboard);
            }
        }

        /// <summary>With no local server listening, the lifetime message is tried again once after a refresh of the address and gives false, not an exception.</summary>
        [Fact]
        public async Task A_client_lifetime_message_to_a_server_that_is_not_listening_is_tried_twice_and_gives_false()
        {
            // The recorded provider returns an address with nothing listening for every
            // GetServerAddress call and a completed task for every other method,
            // RefreshServerAddress included.
            var (provider, recorder) = CallRecorder<ILocalServerAddressProvider>.Create((method, _) =>
                method.Name == nameof(ILocalServerAddressProvider.GetServerAddress) ? Task.FromResult("http://127.0.0.1:1") : Task.CompletedTask);
            var lifetime = new ClientLifetimeHttpClient(new HttpClient(), NullLogger<ClientLifetimeHttpClient>.Instance, provider);

            var sent = await lifetime.Set(ClientLifetime.StartupSuccessful);

            // The send gives false, and exactly one refresh is recorded, the one that comes before
            // the second try.
            Assert.Equal((false, 1), (sent, recorder.CallsTo(nameof(ILocalServerAddressProvider.RefreshServerAddress)).Count()));
        }

        /// <summary>
        /// The mouse is pulled out and plugged in again. The watcher looks every 500 ms, so each
        /// step is given the time to be seen; an ignored event leaves nothing else to wait for.
        /// </summary>
        private async Task Replug(bool ignored)
        {
            // Dropping the mouse from the list is the pull-out; the 1500 ms wait covers three of
            // the watcher's 500 ms looks.
            _host.PlugIn(BackgroundProcessHost.Keyboard);
            await Task.Delay(1500);
            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            // A handled replug is awaited by the caller polling Available; an ignored one is never
            // seen, so a fixed wait gives the watcher its time.
            if (ignored)
            {
                await Task.Delay(1500);
            }
        }

        private static async Task<bool> Available(IDeviceConnectionHandler handler)
        {
            // Presence is tested by asking for the mouse's firmware communication: only
            // ArgumentException counts as no device for 3a3a, and any other exception reaches the
            // test.
            try
            {
                await handler.GetFirmwareCommunicationForDevicePid("3a3a");
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls Available until accept holds, so the caller's accept decides whether the wait is
        /// for the device to come or to go.
        /// </summary>
        private static Task<bool> Eventually(IDeviceConnectionHandler handler, Func<bool, bool> accept) =>
            Poll.Eventually(() => Available(handler), accept);

        /// <summary>
        /// Each call builds a new status client on a freshly agreed address; any handler left null
        /// is replaced by one that does nothing, so a test subscribes only to the pushes it checks.
        /// </summary>
        private async Task StartStatusClient(Action<ConnectionStatusChangeSignalRMessage> connection = null,
            Action<ProfileChangeSignalRMessage> profile = null, Action<DpiLevelChangeSignalRMessage> dpi = null)
        {
            var client = new DeviceStatusSignalRClient(await AddressProvider());
            await client.Start(connection ?? (_ => { }), profile ?? (_ => { }), dpi ?? (_ => { }), CancellationToken.None);
        }

        /// <summary>
        /// The address provider as the WPF app has it: the port from the pipe, which does not
        /// answer here, and then from the port file. The file is shared with any other background
        /// process on the machine, so the host writes its own port there again, as at its start,
        /// until the provider reads it back.
        /// </summary>
        private async Task<LocalServerAddressProvider> AddressProvider()
        {
            // The reader is built from the host's storage options, so it reads the same port file
            // the host writes, and it gets a pipe client as the app does.
            var reader = new PortNegotiationReader(_host.Host.Services.GetRequiredService<StorageOptions>(), NullLogger<PortNegotiationReader>.Instance,
                new IpcClientBase<PortNegotiationContract>(new PipeStreamReaderWriter(), NullLogger<IpcClientBase<PortNegotiationContract>>.Instance));
            var provider = new LocalServerAddressProvider(NullLogger<LocalServerAddressProvider>.Instance, reader);
            // Port 0 never equals the host's port, so the loop runs at least once; it stops after
            // five attempts or as soon as the provider gives the host's port.
            var port = 0;
            for (var attempt = 0; attempt < 5 && port != _host.Port; attempt++)
            {
                // The port is written again on every attempt, because another process may have put
                // its own port there in between.
                await _host.Host.Services.GetRequiredService<IPortNegotiationWriter>().StoreNegotiatedPort(_host.Port);
                try
                {
                    await provider.RefreshServerAddress();
                    port = new Uri(await provider.GetServerAddress()).Port;
                }
                catch (InvalidOperationException)
                {
                    // Another process removed the file at its start; it writes its own next.
                }
            }
            // After five failed attempts the test fails here with both ports shown, not later on a
            // connection to the wrong process.
            Assert.Equal(_host.Port, port);
            return provider;
        }
    }
}
