/*
 * Holds a microphone's static information as a device-specific configuration; the property starts
 * null until set.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.DeviceConfig.Microphone.Models
{
    public class MicrophoneConfiguration : SharedCore.Entities.MouseConfiguration.IDeviceSpecificConfiguration
    {
        public StaticMicrophoneInformation MicrophoneInformation { get; set; }
    }
}
