using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// A device's metadata record with the full paths of its image folder and platform library folder.
/// </summary>
public class DeviceMetadataResultContainer : GenericResourceResultContainer<DeviceResourceDto>
{
    public DeviceMetadataResultContainer(DeviceResourceDto resource, string pathToDeviceImagesRoot, string pathToPlatformDllRoot)
        : base(resource, pathToDeviceImagesRoot, pathToPlatformDllRoot)
    {
    }
}
