/*
 * Looks up catalogue and connected devices, converts between device Guids and pid strings, and
 * hands out firmware and audio communication objects for a device. Metadata and Guid lookups
 * return directly, while anything that reaches a device is async. USB event handling is switched
 * off and back on per pid through a matching pair of methods, and a device can be reinitialized by
 * pid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.Abstractions;

public interface IDeviceStateCollection
{
    Task<IEnumerable<StaticDeviceInformation>> GetCatalogueDevices();
    Task<IEnumerable<DeviceOverview>> GetConnectedDevices();
    Task<IFirmwareCommunication> GetFwCommForDeviceId(Guid deviceId);
    Task<IFirmwareCommunication> GetFirmwareCommunicationForPid(string pid);
    Task<IAudioCommunication> GetAudioCommForPid(string pid);
    StaticDeviceInformation GetDeviceMetadataByGuid(Guid deviceId);
    Guid GetGuidFromDevicePid(string devicePid);
    Task ReinitializeDevice(string pid);
    /// <summary>
    /// Paired with ReenableUsbEventHandling, which takes the same pid to turn handling back on.
    /// </summary>
    void DisableUsbEventHandling(string pid);
    void ReenableUsbEventHandling(string pid);
    StaticDeviceInformation GetMetadataByDevicePid(string devicePid);
    Task<string> GetPidStringFromDeviceId(Guid deviceId);
}
