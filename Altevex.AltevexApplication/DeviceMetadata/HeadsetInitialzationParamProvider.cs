/*
 * Resolves a device's metadata from a PID string and returns its device name or its two side tone
 * part ids. Both public methods go through ReadResourceForPid. That method reads all known device
 * resources on every call and picks the one whose PID or dongle PID equals the argument.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceMetadata;

public class HeadsetInitialzationParamProvider : IHeadsetInitializationParamProvider
{
    private readonly IDeviceResourceReader<DeviceResourceDto> _deviceResourceReader;

    public HeadsetInitialzationParamProvider(IDeviceResourceReader<DeviceResourceDto> deviceResourceReader)
    {
        _deviceResourceReader = deviceResourceReader;
    }

    public async Task<Altevex.SharedCore.Entities.Serialization.DeviceName> GetDeviceName(string pid)
    {
        var resourceResult = await ReadResourceForPid(pid);
        return resourceResult.Resource.DeviceName;
    }

    public async Task<(int, int)> GetIPartIds(string pid)
    {
        var dResult = await ReadResourceForPid(pid);
        // Without headset capabilities both ids come back as -1, the same values
        // HeadsetCapabilities.Invalid uses; otherwise the volume id is first and the mute id
        // second.
        if (dResult.Resource.HeadsetCapabilities is null) return (-1, -1);
        return (dResult.Resource.HeadsetCapabilities.SideToneVolumePartId,
            dResult.Resource.HeadsetCapabilities.SideToneMutePartId);
    }

    private async Task<GenericResourceResultContainer<DeviceResourceDto>> ReadResourceForPid(string pid)
    {
        var results = await _deviceResourceReader.ReadKnownDeviceResources();
        // SingleOrDefault returns null when nothing matches and throws InvalidOperationException
        // when two or more resources match, for example one device's PID equal to another's dongle
        // PID.
        var resource = results.SingleOrDefault(x => x.Resource.PID == pid || x.Resource.DonglePid == pid);

        if (resource is null) throw new ArgumentException("No metadata for " + pid + " could be found");

        return resource;
    }
}
