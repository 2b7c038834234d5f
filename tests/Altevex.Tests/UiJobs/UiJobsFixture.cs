using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.Messaging.Models.SettingChanges;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.WPF;
using Altevex.WPF.WpfApplication.UiEvents;
using DryIoc;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Prism.Events;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// The background process started as its own program (as its Program builds it), and the WPF
    /// app's host as its Main builds it (not started: WPF cannot run here) in the test process,
    /// both reading the same USB list; the host has a recorder of the start listing's
    /// notification besides. The stand-in mouse (3a3a) is plugged in at start and found by the
    /// app's first listing; the stand-in keyboard (3a56) is plugged in after it (the app's start
    /// listing asks only for the PIDs of its metadata allow-list, which 3a56 is not on; a device
    /// plugged in later is asked for by itself). The device library keeps its state per process,
    /// so what the UI sets in-process is read back in-process and what the background process
    /// sets is read back over HTTP. The port file the background process writes is one per
    /// machine, and other programs and test runs on this machine rewrite (and delete) it at any
    /// time, so the app's side is given a port file of its own (same name and format, in a
    /// folder of its own: the one setting changed from its composition root), written with the
    /// port the background process listens on and stored.
    /// </summary>
    public sealed class UiJobsFixture : IAsyncLifetime
    {
        public const string Keyboard = @"USB\VID_1E7D&PID_3A56\6&1A2B&0&1";
        public const string Mouse = @"USB\VID_1E7D&PID_3A3A\6&1A2B&0&2";
        public const string KeyboardPid = "3a56";
        public const string MousePid = "3a3a";

        private static readonly Regex ListeningLine = new Regex(@"Now listening on: http://127\.0\.0\.1:(\d+)");

        private readonly string _usbDevicesFile = Path.Combine(Path.GetTempPath(), $"altevex-uijobs-usb-{Guid.NewGuid():N}.txt");
        private readonly string _appCommonDataDir = Directory.CreateTempSubdirectory("altevex-uijobs-data").FullName;
        private readonly TaskCompletionSource<ushort> _listening = new TaskCompletionSource<ushort>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly TestOutputLogger _log = new TestOutputLogger();
        private Process _backgroundProcess;

        /// <summary>What the background process wrote to its console.</summary>
        public ConcurrentQueue<string> BackgroundProcessLog { get; } = new ConcurrentQueue<string>();

        public ushort Port { get; private set; }

        /// <summary>The background process's HTTP API, for values it holds.</summary>
        public HttpClient Http { get; private set; }

        /// <summary>The WPF app's host, built but not started.</summary>
        public IHost Host { get; private set; }

        public IServiceProvider Services => Host.Services;

        /// <summary>Where the WPF side's log goes: the output of the test that is running.</summary>
        public ITestOutputHelper Output { set => _log.Output = value; }

        /// <summary>What the app's start listing published.</summary>
        public NotificationRecorder<ConnectedDevicesDetectedNotification> DevicesDetected { get; } = new NotificationRecorder<ConnectedDevicesDetectedNotification>();

        /// <summary>The profile changes the app's SignalR clients published.</summary>
        public NotificationRecorder<ProfileChangedNotification> ProfileChanged { get; } = new NotificationRecorder<ProfileChangedNotification>();

        public async Task InitializeAsync()
        {
            PlugIn(Mouse);
            Environment.SetEnvironmentVariable("ALTEVEX_USB_DEVICES", _usbDevicesFile);
            try
            {
                StartBackgroundProcess();
                Port = await _listening.Task.WaitAsync(TimeSpan.FromSeconds(60));
                Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/") };

                Host = Program.CreateHostBuilder(Array.Empty<string>())
                    .ConfigureServices(services => services
                        .AddSingleton<INotificationHandler<ConnectedDevicesDetectedNotification>>(DevicesDetected)
                        .AddSingleton<INotificationHandler<ProfileChangedNotification>>(ProfileChanged))
                    .ConfigureContainer<IContainer>(container => container.Register(Made.Of(() => AppStorageOptions(_appCommonDataDir))))
                    .Build();
                Services.GetRequiredService<ILoggerFactory>().AddProvider(_log);
                await UseOwnBackgroundProcess();

                await DeviceId(MousePid);
                await PlugInKeyboard();
            }
            catch
            {
                StopBackgroundProcess();
                throw;
            }
        }

        public Task DisposeAsync()
        {
            Http?.Dispose();
            Host?.Dispose();
            StopBackgroundProcess();
            File.Delete(_usbDevicesFile);
            Directory.Delete(_appCommonDataDir, true);
            return Task.CompletedTask;
        }

        /// <summary>Lists the devices as plugged in, replacing the file in one step.</summary>
        public void PlugIn(params string[] deviceIds) => UsbList.Write(_usbDevicesFile, deviceIds);

        /// <summary>The WPF app's first device listing (as its stage asks): the connected device of the pid.</summary>
        public async Task<Guid> DeviceId(string pid)
        {
            var profile = await Services.GetRequiredService<IAltevexApplication>().GetActiveProfile();
            return profile.ConfiguredDevices.Single(device => device.DevicePid == pid).Id;
        }

        /// <summary>
        /// Plugs the keyboard in (beside the mouse) and waits until the app has added it (listing
        /// the devices while the app handles a plug-in races with that handling) and the background
        /// process drives it. Gives the device the app added.
        /// </summary>
        public async Task<DeviceOverview> PlugInKeyboard()
        {
            var added = new ConcurrentQueue<DeviceOverview>();
            var addedEvent = Services.GetRequiredService<IEventAggregator>().GetEvent<ConnectedDeviceAddedUiEvent>();
            Action<DeviceOverview> record = added.Enqueue;
            addedEvent.Subscribe(record);
            try
            {
                PlugIn(Mouse, Keyboard);
                var keyboard = await Events.WaitFor(added, device => device.DevicePid == KeyboardPid);
                var driven = await Poll.Eventually(async () => (await Http.GetAsync($"api/device/{KeyboardPid}/lightconfig")).IsSuccessStatusCode,
                    connected => connected);
                if (!driven)
                {
                    throw new TimeoutException("The background process did not connect the keyboard.");
                }
                return keyboard;
            }
            finally
            {
                addedEvent.Unsubscribe(record);
            }
        }

        private void StartBackgroundProcess()
        {
            // The background process's own build output, next to this test project's.
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var output = Path.GetFullPath(Path.Combine(testOutput.FullName, "..", "..", "..", "..", "..",
                "Altevex.BackgroundProcess", "bin", testOutput.Parent.Name, testOutput.Name));
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(output, "Altevex.BackgroundProcess.dll")}\"")
            {
                WorkingDirectory = output,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["ALTEVEX_USB_DEVICES"] = _usbDevicesFile;

            _backgroundProcess = new Process { StartInfo = start };
            _backgroundProcess.OutputDataReceived += (_, line) => OnOutput(line.Data);
            _backgroundProcess.ErrorDataReceived += (_, line) => OnOutput(line.Data);
            _backgroundProcess.Exited += (_, _) => _listening.TrySetException(new InvalidOperationException(
                "The background process ended before it listened:" + Environment.NewLine + string.Join(Environment.NewLine, BackgroundProcessLog)));
            _backgroundProcess.EnableRaisingEvents = true;
            _backgroundProcess.Start();
            _backgroundProcess.BeginOutputReadLine();
            _backgroundProcess.BeginErrorReadLine();
        }

        private void OnOutput(string line)
        {
            if (line == null)
            {
                return;
            }
            BackgroundProcessLog.Enqueue(line);
            var listening = ListeningLine.Match(line);
            if (listening.Success)
            {
                _listening.TrySetResult(ushort.Parse(listening.Groups[1].Value));
            }
        }

        /// <summary>
        /// The folders of the WPF app's composition root, but for the data shared with the
        /// background process (the port file).
        /// </summary>
        private static LocalDataStorageOptions AppStorageOptions(string commonDataDir)
        {
            var altevexSystemDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Altevex");
            return new LocalDataStorageOptions(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Altevex"),
                Path.Combine(altevexSystemDataDir, "Metadata"), Path.Combine(altevexSystemDataDir, "Binaries", "Lib", "Devices"), commonDataDir);
        }

        /// <summary>
        /// Once the background process has stored its port, the app's port file names it and the
        /// app's address provider (one for the app, which keeps the address it read) reads it.
        /// </summary>
        private async Task UseOwnBackgroundProcess()
        {
            var stored = await Poll.Eventually(() => Task.FromResult(BackgroundProcessLog.Any(line => line.Contains($"Storing port {Port} in"))), seen => seen);
            if (!stored)
            {
                throw new InvalidOperationException($"The background process at {Port} did not store its port.");
            }
            var portFile = Services.GetRequiredService<LocalDataStorageOptions>().HttpIpcOptionsPath;
            File.WriteAllText(portFile, JsonConvert.SerializeObject(new HttpIpcOptions(Port)));

            var addressProvider = Services.GetRequiredService<ILocalServerAddressProvider>();
            if (await addressProvider.GetServerAddress() != $"http://localhost:{Port}")
            {
                throw new InvalidOperationException($"The app's address provider did not read the background process at {Port} from {portFile}.");
            }
        }

        private void StopBackgroundProcess()
        {
            if (_backgroundProcess == null)
            {
                return;
            }
            try
            {
                if (!_backgroundProcess.HasExited)
                {
                    _backgroundProcess.Kill(true);
                    _backgroundProcess.WaitForExit(10000);
                }
            }
            finally
            {
                _backgroundProcess.Dispose();
                _backgroundProcess = null;
            }
        }
    }

    /// <summary>
    /// The jobs of the WPF app through its composition, against a background process of their own;
    /// they run one after the other, as all collections do.
    /// </summary>
    [CollectionDefinition(Name)]
    public class UiJobsCollection : ICollectionFixture<UiJobsFixture>
    {
        public const string Name = "WPF app jobs";
    }
}
