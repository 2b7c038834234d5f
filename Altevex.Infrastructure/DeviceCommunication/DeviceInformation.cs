/*
 * Answers every battery query with a completed task whose status has a remaining capacity of -1,
 * whatever product id is given.
 */
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.Infrastructure.DeviceCommunication;

public class DeviceInformation : IDeviceInformationInterface
{
    public Task<BatteryStatus?> QueryDeviceBatteryStatus(string devicePID)
    {
        return Task.FromResult<BatteryStatus?>(new BatteryStatus()
        {
            RemainingCapacity = -1
        });
    }
}
