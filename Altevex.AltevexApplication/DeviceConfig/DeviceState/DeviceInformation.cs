/*
 * Reads device state and firmware version through the device API client and turns any exception
 * into a logged error plus a fallback value, so callers get a result instead of an exception. The
 * battery query reuses the state call and therefore shares its fallback.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.AltevexApplication.DeviceConfig.DeviceState
{
    /// <summary>
    /// Communicates with the device api server to get information about the device's state
    /// </summary>
    public class DeviceInformation : IDeviceInformationInterface
    {
        private readonly IDeviceApiClient _deviceApiClient;
        private readonly ILogger<DeviceInformation> _logger;

        /// <summary>  
        /// Constructor  
        /// </summary> 
        public DeviceInformation(IDeviceApiClient deviceApiClient, ILogger<DeviceInformation> logger)
        {
            _deviceApiClient = deviceApiClient;
            _logger = logger;
        }

        public async Task<HardwareDeviceState> GetHardwareDeviceState(string devicePid)
        {
            try
            {
                return await _deviceApiClient.GetDeviceState(devicePid);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving device state for " + devicePid);
                // The fallback reports a disconnected device, with a battery status built from 0
                // and the default BatteryState.
                return new HardwareDeviceState(new BatteryStatus(0, default(BatteryState)), ConnectionStatus.Disconnected);
            }
        }


        public async Task<FirmwareVersion> GetPhysicalDeviceFirmwareVersion(string pid)
        {
            try
            {
                return await _deviceApiClient.GetPhysicalDeviceFirmwareVersion(pid);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error trying to get firmware version");
                // Failures come back as the shared UnkownVersion value rather than as an
                // exception.
                return FirmwareVersion.UnkownVersion;
            }
        }

        /// <summary>  
        /// Gets the battery status of the device  
        /// </summary>  
        public async Task<BatteryStatus> QueryDeviceBatteryStatus(string devicePid)
        {
            // Errors are already handled inside GetHardwareDeviceState, so on failure this returns
            // the fallback battery status.
            var deviceState = await GetHardwareDeviceState(devicePid);
            return deviceState.Battery;
        }

    }
}
