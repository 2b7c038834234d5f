/*
 * Keeps the latest firmware state per PID from each DeviceFirmwareStateUpdateNotification and
 * answers lookups from it. A PID that was never reported yields UnknownState.
 */
using MediatR;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.FirmwareUpdate.Services
{
    public class LocalFirmwareCacheHandler : INotificationHandler<DeviceFirmwareStateUpdateNotification>
    {
        /// <summary>
        /// Static, so every instance of this handler reads and writes the same entries, however
        /// many instances are created.
        /// </summary>
        private static readonly Dictionary<string, CurrentDeviceFirmwareState> _storedValues = new Dictionary<string, CurrentDeviceFirmwareState>();


        public Task Handle(DeviceFirmwareStateUpdateNotification notification, CancellationToken cancellationToken)
        {
            foreach (var deviceFirmwareState in notification.NewDeviceFirmwareStates)
            {
                // A later notification for the same PID replaces the earlier state instead of
                // adding a second entry.
                _storedValues[deviceFirmwareState.Pid] = deviceFirmwareState;
            }
            return Task.CompletedTask;
        }

        public Task<CurrentDeviceFirmwareState> GetDeviceFirmwareState(string pid)
        {
            if (_storedValues.TryGetValue(pid, out var value))
            {
                return Task.FromResult(value);
            }
            else
            {
                return Task.FromResult(CurrentDeviceFirmwareState.UnknownState);
            }
        }
    }
}
