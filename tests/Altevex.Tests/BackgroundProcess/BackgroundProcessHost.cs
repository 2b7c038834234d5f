using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Altevex.BackgroundProcess;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// The background process as Program builds it, started once for the tests of the
    /// collection, with the stand-in keyboard (3a56) plugged in. The plugged-in devices are the
    /// lines of a file of its own (ALTEVEX_USB_DEVICES). It shares the machine's database and
    /// port file, so its tests run one after the other.
    /// </summary>
    public sealed class BackgroundProcessHost : IAsyncLifetime
    {
        public const string Keyboard = @"USB\VID_1E7D&PID_3A56\6&1A2B&0&1";
        public const string Mouse = @"USB\VID_1E7D&PID_3A3A\6&1A2B&0&2";

        private readonly string _usbDevicesFile = Path.Combine(Path.GetTempPath(), $"altevex-usb-{Guid.NewGuid():N}.txt");

        public IHost Host { get; private set; }

        public ushort Port { get; private set; }

        public ushort PortInFile { get; private set; }

        public HttpClient Http { get; private set; }

        public async Task InitializeAsync()
        {
            PlugIn(Keyboard);
            Environment.SetEnvironmentVariable("ALTEVEX_USB_DEVICES", _usbDevicesFile);

            Host = Program.CreateHostBuilder(new string[0]).Build();
            var options = Host.Services.GetRequiredService<LocalDataStorageOptions>();
            // A fresh machine has no data folder yet; the process creates it.
            if (File.Exists(options.HttpIpcOptionsPath)) File.Delete(options.HttpIpcOptionsPath);
            await Host.StartAsync();

            var address = Host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Port = (ushort)new Uri(address).Port;
            PortInFile = await Poll.Eventually(() => Task.FromResult(File.Exists(options.HttpIpcOptionsPath)
                ? JsonConvert.DeserializeObject<HttpIpcOptions>(File.ReadAllText(options.HttpIpcOptionsPath))?.Port ?? 0
                : (ushort)0), port => port != 0);
            Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{PortInFile}/") };
        }

        public async Task DisposeAsync()
        {
            Http?.Dispose();
            await Host.StopAsync();
            Host.Dispose();
            File.Delete(_usbDevicesFile);
        }

        /// <summary>Lists the devices as plugged in, replacing the file in one step.</summary>
        public void PlugIn(params string[] deviceIds) => UsbList.Write(_usbDevicesFile, deviceIds);

        /// <summary>The stand-in device reports the 8 bytes through its callback, as the device would.</summary>
        public bool Report(int pid, params byte[] info8)
        {
            var options = Host.Services.GetRequiredService<LocalDataStorageOptions>();
            var library = NativeLibrary.Load(Path.Combine(options.PlatformDllPath, "v1", "libStandInDevice.so"));
            var raise = Marshal.GetDelegateForFunctionPointer<RaiseDeviceCallback>(NativeLibrary.GetExport(library, nameof(RaiseDeviceCallback)));
            return raise(pid, info8) != 0;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RaiseDeviceCallback(int pid, byte[] info8);
    }

    [CollectionDefinition(Name)]
    public class BackgroundProcessCollection : ICollectionFixture<BackgroundProcessHost>
    {
        public const string Name = "Background process host";
    }
}
