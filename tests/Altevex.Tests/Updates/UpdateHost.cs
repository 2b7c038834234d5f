using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Altevex.WPF;

namespace Altevex.Tests.Updates
{
    /// <summary>
    /// The WPF app's host as its start builds it (Program.CreateHostBuilder: the composition root,
    /// the options of appsettings.json, the typed HTTP clients), built but not started, with the
    /// update and contact-form options pointed at the stand-in servers through command-line
    /// settings, the way the host reads them, and the startup delays of the update checks at zero.
    /// The plugged-in devices are the lines of the stand-in USB list.
    /// </summary>
    internal static class UpdateHost
    {
        /// <summary>The stand-in USB list every update test shares.</summary>
        public static readonly string UsbDevicesFile = Path.Combine(Path.GetTempPath(), "altevex-update-tests-usb.txt");

        public const string StandInKeyboardUsbId = @"USB\VID_1E7D&PID_3A56\1";

        /// <summary>
        /// The host with the given USB devices plugged in (by default the stand-in keyboard);
        /// <paramref name="configure"/> adds to the host's services (after the app's own, so it can
        /// add handlers and client settings).
        /// </summary>
        public static IHost Build(Uri serverAddress, Action<IServiceCollection> configure = null, params string[] usbDevices)
        {
            WriteUsbDevices(usbDevices.Length > 0 ? usbDevices : new[] { StandInKeyboardUsbId });
            Environment.SetEnvironmentVariable("ALTEVEX_USB_DEVICES", UsbDevicesFile);

            var args = new[]
            {
                "--HttpClientOptions:BaseAddress=" + serverAddress,
                "--ContactFormClientOptions:BaseAddress=" + serverAddress,
                "--UpdateSchedulerOptions:StartupDelayPriorityUpdateCheck=0",
                "--UpdateSchedulerOptions:StartupDelayNormalFirmwareCheck=0"
            };
            return Program.CreateHostBuilder(args)
                .ConfigureServices(services => configure?.Invoke(services))
                .Build();
        }

        /// <summary>
        /// Makes one of the app's hosted services from the host's provider, as the host does, and
        /// starts it. (The host itself is not started: that would start the WPF application.)
        /// </summary>
        public static async Task<T> StartHostedService<T>(this IHost host, CancellationToken stoppingToken) where T : IHostedService
        {
            var service = ActivatorUtilities.CreateInstance<T>(host.Services);
            await service.StartAsync(stoppingToken);
            return service;
        }

        /// <summary>Replaces the USB list whole (a new file renamed over the old one).</summary>
        public static void WriteUsbDevices(params string[] deviceIds) => UsbList.Write(UsbDevicesFile, deviceIds);

        /// <summary>
        /// Registers a recorder of the notification type as one more handler of it.
        /// </summary>
        public static IServiceCollection AddRecorder<T>(this IServiceCollection services) where T : INotification
        {
            services.AddSingleton<NotificationRecorder<T>>();
            return services.AddSingleton<INotificationHandler<T>>(provider => provider.GetRequiredService<NotificationRecorder<T>>());
        }
    }
}
