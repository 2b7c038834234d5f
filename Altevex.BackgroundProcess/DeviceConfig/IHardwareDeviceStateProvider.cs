/*
 * Declares the lookups for a device's firmware version, returned as an int, and for its full
 * hardware state, both keyed by a PID string.
 */
using System.Threading.Tasks;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceConfig.DeviceState;
using Altevex.BackgroundProcess.Services;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.BackgroundProcess.DeviceConfig
{
    public interface IHardwareDeviceStateProvider
    {
        Task<int> GetFirmwareVersion(string pid);
        Task<HardwareDeviceState> GetDeviceState(string pid);
    }
}
