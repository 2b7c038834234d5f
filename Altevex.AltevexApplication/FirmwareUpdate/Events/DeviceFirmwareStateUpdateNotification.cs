/*
 * Notification carrying the new firmware states of one or more devices as a single batch, so
 * handlers receive all states of the batch together rather than one event per device.
 */
using MediatR;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using System.Collections.Generic;

namespace Altevex.AltevexApplication.FirmwareUpdate.Events
{
    public class DeviceFirmwareStateUpdateNotification : INotification
    {
        public DeviceFirmwareStateUpdateNotification(IEnumerable<CurrentDeviceFirmwareState> newFirmwareStates)
        {
            NewDeviceFirmwareStates = newFirmwareStates;
        }



        public IEnumerable<CurrentDeviceFirmwareState> NewDeviceFirmwareStates { get; }
    }
}
