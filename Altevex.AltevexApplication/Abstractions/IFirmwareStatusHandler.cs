/*
 * Builds the status callback for one physical device's firmware update, bound to a
 * TaskCompletionSource, offers AwaitUpdate returning a bool, and exposes Result as a
 * FirmwareUpdateResult.
 */
using System;
using System.Threading.Tasks;

using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.Abstractions;

public interface IFirmwareStatusHandler
{
    FirmwareUpdateResult Result { get; }
    /// <summary>
    /// The returned callback takes an int, a FirmwareUpdateState, a FirmwareUpdateResult and
    /// another int.
    /// </summary>
    Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> GetFirmwareUpdateStatusHandler(PhysicalDeviceFirmwareUpdate physicalDeviceFirmwareUpdate, TaskCompletionSource<bool> tcs);
    Task<bool> AwaitUpdate();
}
