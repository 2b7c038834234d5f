/*
 * Restarts the Windows host at once by starting the shutdown command.
 */
using System.Diagnostics;
using Altevex.SharedCore.Abstractions;

namespace Altevex.Infrastructure.Win64.WinServices
{
    public class WindowsOSHostLifetimeService : IOperatingSystemHostLifetime
    {
        public void RebootHost()
        {
            var process = new Process();
            // "/r /t 00" requests a restart with no delay; the method returns once the process has
            // started, without waiting for it.
            var startInfo = new ProcessStartInfo("shutdown", "/r /t 00")
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            process.StartInfo = startInfo;
            process.Start();
        }
    }
}
