using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.Profiles;
using Altevex.AltevexApplication.Messaging;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.WPF.WpfApplication.UiEvents;
using Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Prism.Events;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// Changes the background process pushes reach the app's SignalR clients (009 hosted service,
    /// made from the app's host), become MediatR notifications and, through the WPF app's bridge
    /// handlers, UI events (Prism's event aggregator: without WPF, UI-thread subscribers are
    /// called on the publisher's thread). A hardware slot switch is pushed by the background
    /// process itself; the other pushes come from its hubs, which relay what a client sends (the
    /// device's own reports can only be raised inside the background process). The bridge of a
    /// profile change maps the configuration to the WPF app's view models, which need WPF, so it
    /// is checked up to its notification.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class LiveChangeTests
    {
        private readonly UiJobsFixture _fixture;

        public LiveChangeTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            fixture.Output = output;
        }

        [Fact]
        public async Task Pushed_profile_DPI_connection_and_wheel_changes_reach_the_app()
        {
            var services = _fixture.Services;
            var keyboard = await _fixture.DeviceId(UiJobsFixture.KeyboardPid);
            var mouse = await _fixture.DeviceId(UiJobsFixture.MousePid);
            var events = services.GetRequiredService<IEventAggregator>();
            var dpiLevels = Record<DpiLevelChangedUiEvent, DpiLevelChangedUiEventParameters>(events);
            var disconnected = Record<DeviceDisconnectedUiEvent, Guid>(events);
            var wheel = Record<EncoderWheelChangeUiEvent, (Guid DeviceId, SoftwareFunctionType Function, double Value)>(events);

            var signalR = ActivatorUtilities.CreateInstance<SignalRClientBackgroundService>(services);
            await ((IHostedService)signalR).StartAsync(CancellationToken.None);
            await using var deviceStatus = await Connect("hubs/devicestatus");
            await using var deviceCallback = await Connect("hubs/devicecallback");

            var slots = await services.GetRequiredService<IProfileRequestHandler>().GetAvailableHardwareProfiles(UiJobsFixture.KeyboardPid);
            var slot = (System.Linq.Enumerable.Single(slots, s => s.IsActive).SlotNumber + 2) % 5;
            await services.GetRequiredService<IProfileRequestHandler>().ChangeHardwareProfile(keyboard, slot);
            await _fixture.ProfileChanged.WaitFor(change => change.Pid == UiJobsFixture.KeyboardPid && change.Profile == slot);

            await deviceStatus.InvokeAsync("SendDpiLevelChange", new DpiLevelChangeSignalRMessage(UiJobsFixture.MousePid, 4));
            await Events.WaitFor(dpiLevels, change => change.DeviceId == mouse && change.Level == 4);

            await deviceStatus.InvokeAsync("SendConnectionStatusChange", new ConnectionStatusChangeSignalRMessage(UiJobsFixture.MousePid, ConnectionStatus.Disconnected));
            await Events.WaitFor(disconnected, device => device == mouse);

            await deviceCallback.InvokeAsync("SendEncoderWheelCallback", new EncoderWheelSignalRMessage(UiJobsFixture.KeyboardPid, SoftwareFunctionType.OpenWebsite, 0.25));
            await Events.WaitFor(wheel, change => change.DeviceId == keyboard && change.Value == 0.25);
        }

        private static ConcurrentQueue<TPayload> Record<TEvent, TPayload>(IEventAggregator events) where TEvent : PubSubEvent<TPayload>, new()
        {
            var received = new ConcurrentQueue<TPayload>();
            events.GetEvent<TEvent>().Subscribe(received.Enqueue, ThreadOption.UIThread);
            return received;
        }

        private async Task<HubConnection> Connect(string hub)
        {
            var connection = new HubConnectionBuilder().WithUrl($"http://127.0.0.1:{_fixture.Port}/{hub}").Build();
            await connection.StartAsync();
            return connection;
        }
    }
}
