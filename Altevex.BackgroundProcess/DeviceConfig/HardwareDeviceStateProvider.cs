/*
 * Reads the firmware version and the live device state for a pid through the device connection
 * handler. Both methods fetch metadata first and use its capabilities to choose how, or whether,
 * to open firmware communication.
 */
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceConfig.DeviceState;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using System;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceConfig
{
    public class HardwareDeviceStateProvider : IHardwareDeviceStateProvider
    {
        private readonly IDeviceConnectionHandler _connectionHandler;

        public HardwareDeviceStateProvider(IDeviceConnectionHandler deviceHandler)
        {
            _connectionHandler = deviceHandler;
        }

        public async Task<int> GetFirmwareVersion(string pid)
        {
            var metadata = await _connectionHandler.GetDeviceMetadata(pid);

            // A wireless device requested by its own PID or its bootloader PID gets a
            // communication opened only for reading the version. Every other pid, including a
            // wireless device under some other pid, goes through the regular device communication.
            var isForWireless = (pid == metadata.PID || pid == metadata.BootloaderPid) && metadata.Capabilities.Contains("Wireless");

            try
            {
                var fwComm = isForWireless ? await _connectionHandler.GetFirmwareCommunicationForFirmwareVersionOnly(pid) : await _connectionHandler.GetFirmwareCommunicationForDevicePid(pid);

                var firmwareVersion = await fwComm.GetFirmwareVersion();

                return firmwareVersion;
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
        }

        public async Task<HardwareDeviceState> GetDeviceState(string pid)
        {

            var metadata = await _connectionHandler.GetDeviceMetadata(pid);

            // Devices without the Wireless capability report battery 0 in Aux state and Connected,
            // and no firmware communication is opened for them.
            if (!metadata.Capabilities.Contains("Wireless"))
            {
                return new HardwareDeviceState(new BatteryStatus(0, BatteryState.Aux), ConnectionStatus.Connected);
            }

            var fwComm = await _connectionHandler.GetFirmwareCommunicationForDevicePid(pid);

            var batteryLevel = await fwComm.GetBattery();
            var deviceStatus = (DeviceStatus) (await fwComm.GetDeviceStatus());

            // Any status above StandByIdle counts as connected; at or below it, a nonzero battery level
            // still counts as connected, so only level 0 reads as disconnected.
            var connectionStatus = deviceStatus > DeviceStatus.StandByIdle
                ? ConnectionStatus.Connected
                : batteryLevel > 0 ? ConnectionStatus.Connected : ConnectionStatus.Disconnected;

            // Receivers are asked whether they are charging; other families are asked whether a
            // cable is connected. Either answer being true maps to Charging. Example: a
            // non-receiver device with its cable attached reports Charging.
            var cableStatus = metadata.DeviceFamily == DeviceFamily.Receiver
                ? await fwComm.IsInCharging() ? BatteryState.Charging : BatteryState.NotCharging
                : await fwComm.IsCableConnected() ? BatteryState.Charging : BatteryState.NotCharging;

            return new HardwareDeviceState(new BatteryStatus(batteryLevel, cableStatus), connectionStatus);
        }
    }
}
