/*
 * Pairs a device's battery status with its connection status as one snapshot fixed at
 * construction.
 */
namespace Altevex.SharedCore.Entities.DeviceState
{
    public class HardwareDeviceState
    {
        public HardwareDeviceState(BatteryStatus battery, ConnectionStatus connectionStatus)
        {
            Battery = battery;
            ConnectionStatus = connectionStatus;
        }

        public BatteryStatus Battery { get; }
        public ConnectionStatus ConnectionStatus { get; }
    }
}
