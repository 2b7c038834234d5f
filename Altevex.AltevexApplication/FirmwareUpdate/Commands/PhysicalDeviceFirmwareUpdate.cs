/*
 * Bundles what one firmware update of a physical device needs: the device PID, the firmware file
 * path, the communication channel to the device, and a progress callback that takes two integers
 * plus a state and a result.
 */
using MediatR;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using System;

namespace Altevex.AltevexApplication.FirmwareUpdate.Commands
{
    public class PhysicalDeviceFirmwareUpdate
    {
        public PhysicalDeviceFirmwareUpdate(string devicePid, Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> progress, string firmwarePath, IFirmwareCommunication firmwareCommunication)
        {
            // A PID must be exactly four characters: a four-character value passes and a
            // five-character one throws ArgumentException, while a null PID raises
            // NullReferenceException on the Length access instead.
            if (devicePid.Length != 4)
                throw new ArgumentException($"Argument '{devicePid}' has invalid length for a PID.", nameof(devicePid));

            DevicePid = devicePid;
            Progress = progress;
            FirmwarePath = firmwarePath;
            FirmwareCommunication = firmwareCommunication;
        }

        public string DevicePid { get; }
        public IFirmwareCommunication FirmwareCommunication { get; }
        public Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> Progress { get; }
        public string FirmwarePath { get; }
    }
}
