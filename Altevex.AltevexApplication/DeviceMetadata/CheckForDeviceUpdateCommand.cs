/*
 * Immutable message that pairs a requested device PID with the catalogue information found for it.
 * DeviceMetadataSource writes one to its command channel after every metadata lookup.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.DeviceMetadata
{
    public class CheckForDeviceUpdateCommand
    {
        public CheckForDeviceUpdateCommand(string devicePid, StaticDeviceInformation localDeviceInformation)
        {
            DevicePid = devicePid;
            LocalDeviceInformation = localDeviceInformation;
        }

        public string DevicePid { get; }

        public StaticDeviceInformation LocalDeviceInformation { get; }
    }
}
