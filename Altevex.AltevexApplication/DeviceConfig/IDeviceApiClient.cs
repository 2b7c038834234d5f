/*
 * Asks for a device's hardware state and its firmware version, both by pid string.
 */
using System.Threading.Tasks;

using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.AltevexApplication.DeviceConfig;

public interface IDeviceApiClient
{
    Task<HardwareDeviceState> GetDeviceState(string pid);
    Task<FirmwareVersion> GetPhysicalDeviceFirmwareVersion(string pid);
}
