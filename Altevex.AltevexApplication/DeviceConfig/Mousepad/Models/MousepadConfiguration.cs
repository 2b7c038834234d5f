/*
 * Holds a mousepad's static information as its device-specific configuration, and the settable
 * property lets that information be replaced after construction.
 */
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.DeviceConfig.Mousepad.Models;

public class MousepadConfiguration : IDeviceSpecificConfiguration
{
    public MousepadConfiguration(StaticMousepadInformation mousePadInformation)
    {
        MousePadInformation = mousePadInformation;
    }

    public StaticMousepadInformation MousePadInformation { get; set; }
}
