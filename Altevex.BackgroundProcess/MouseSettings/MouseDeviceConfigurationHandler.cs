/*
 * Reads and writes mouse settings for one device at a time, addressed by its pid. Each public
 * method first asks the injected connection handler for that device's firmware channel, then
 * issues firmware calls and returns a bool or a built configuration. GetMouseConfiguration
 * combines device metadata with firmware reads, using GetDpi and GetPollingRateConfiguration for
 * the DPI and polling-rate parts. The connection handler is the only shared state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

namespace Altevex.BackgroundProcess.MouseSettings
{
    public class MouseDeviceConfigurationHandler : IMouseDeviceConfigurationHandler
    {
        /// <summary>
        /// Every method resolves its channel through this handler on each call; no channel is
        /// cached here.
        /// </summary>
        private IDeviceConnectionHandler _deviceConnection;

        public MouseDeviceConfigurationHandler(IDeviceConnectionHandler deviceConnection)
        {
            _deviceConnection = deviceConnection;
        }

        public async Task<MouseConfiguration> GetMouseConfiguration(string pid)
        {
            // The metadata fetched here supplies the capabilities that decide which polling rates
            // are offered.
            var firmwareComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            var deviceMetaData = await _deviceConnection.GetMetadataForDevicePid(pid);

            // Capability information is set to Invalid and copied unchanged into MouseInformation
            // below; only the mouse capabilities come from metadata.
            var mouseCapabilities = new StaticMouseInformation
            {
                DeviceCapabilityInformation = DeviceCapabilityInformation.Invalid,
                MouseCapabilities = new MouseCapabilities(deviceMetaData.Resource.MouseCapabilities),
            };

            // Initializer members run in written order, so the firmware is queried for angle
            // snapping, polling rate, both DPI axes and lift-off level one awaited call at a time.
            // Power saving, standby and zero debounce are fixed to inactive, not read.
            var mouseConfiguration = new MouseConfiguration
            {
                AngleSnappingConfiguration = new AngleSnappingConfiguration(
                    await firmwareComm.GetAngleSnapping()),
                PollingRateConfiguration = await GetPollingRateConfiguration(firmwareComm, mouseCapabilities),
                SensorDpi = await GetDpi(DpiAxis.Both, firmwareComm),
                LiftOffDistance = new LiftOffDistanceConfiguration
                {
                    Level = await firmwareComm.GetLod()
                },
                MouseInformation = new StaticMouseInformation
                {
                    DeviceCapabilityInformation = mouseCapabilities.DeviceCapabilityInformation,
                    MouseCapabilities = mouseCapabilities.MouseCapabilities
                },
                PowerSavingConfiguration = new MousePowerSavingConfiguration() {Active = false},
                AutomaticStandbyConfiguration = new MouseAutomaticStandbyConfiguration() {Active = false},
                ZeroDebounceConfiguration = new ZeroDebounceConfiguration() { Active = false}
            };

            return mouseConfiguration;
        }

        public async Task<bool> ChangeAngleSnapingConfiguration(string pid,
            AngleSnappingConfigurationChange change)
        {
            var firmwareComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            // Any value other than Activate turns angle snapping off.
            return await firmwareComm.SetAngleSnapping(change == AngleSnappingConfigurationChange.Activate);
        }

        /// <summary>
        /// Changes DPI configuration for a device
        /// configuration change can be of 3 types
        /// 1. change for any one axis
        /// 2. change for both the axes
        /// 3. change to all levels at once
        /// </summary>
        /// <param name="pid">Device identifier</param>
        /// <param name="change">Dpi change configuration contains axis and level info and dpi sensitivity for each level </param>
        /// <returns></returns>
        public async Task<bool> ChangeDpiConfiguration(string pid,
            DpiConfigurationChange change)
        {
            var fwComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            // All-levels requests send every entry's DPI value, in list order, as one array to
            // each flagged axis.
            if (change.IsChangeRequestForAllLayers)
            {
                // Unflagged axes stay true, so the result is false only when a requested write
                // fails; with no axis flagged nothing is sent and true is returned.
                var xAxis = true;
                var yAxis = true;
                if (change.HasChangeForAxisX)
                {
                    xAxis = await fwComm.SetXAxisDpiForAllLevels(change.LevelDpiChanges
                        .Select(x => x.DpiSensitivity).ToArray());
                }

                if (change.HasChangeForAxisY)
                {
                    yAxis = await fwComm.SetYAxisDpiForAllLevels(change.LevelDpiChanges
                        .Select(x => x.DpiSensitivity).ToArray());
                }

                return xAxis && yAxis;
            }
            else
            {
                // Single() needs exactly one level entry; an empty or longer list throws
                // InvalidOperationException before any write.
                var yAxis = true;
                var xAxis = true;
                if (change.HasChangeForAxisX)
                {
                    yAxis = await fwComm.SetXAxisDpiForLevel(change.LevelDpiChanges.Single().Level,
                        change.LevelDpiChanges.Single().DpiSensitivity);
                }

                if (change.HasChangeForAxisY)
                {
                    xAxis = await fwComm.SetYAxisDpiForLevel(change.LevelDpiChanges.Single().Level,
                        change.LevelDpiChanges.Single().DpiSensitivity);
                }

                return yAxis && xAxis;
            }
        }

        public async Task<bool> ChangeDpiLevelConfiguration(string pid, int selectedDpiLevel)
        {
            var fwComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            // The level is passed on without a range check here.
            return await fwComm.SetDpiLevel(selectedDpiLevel);
        }

        public async Task<bool> ChangeLiftoffDistanceConfiguration(string pid,
            LiftoffDistanceConfigurationChange change)
        {
            var fwComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            // The channel is resolved, then the method always throws, so callers get a faulted
            // task rather than false.
            throw new NotSupportedException("Changing the lift-off distance is not supported.");
        }

        public async Task<bool> ChangePollingRateConfiguration(string pid, int change)
        {
            var fwComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            // The rate is not compared with the device's available polling rates.
            return await fwComm.SetPollingRate(change);
        }

        public async Task<bool> ChangeZeroDebounceConfiguration(string pid, bool change)
        {
            var fwComm = await _deviceConnection.GetFirmwareCommunicationForDevicePid(pid);
            throw new NotSupportedException("Changing zero debounce is not supported.");
        }

        private async Task<DpiSetting> GetDpi(DpiAxis axis, IFirmwareCommunication fwComm)
        {
            // An axis that is not read keeps these five zeros, so with DpiAxis.X the Y list is
            // 0,0,0,0,0; a read axis takes the firmware's length.
            var dpisX = new int[5]{0, 0, 0, 0, 0};
            var dpisY = new int[5]{0, 0, 0, 0, 0};

            switch (axis)
            {
                case DpiAxis.X:
                    dpisX = await fwComm.GetXAxisDpiForAllLevels();
                    break;
                case DpiAxis.Y:
                    dpisY = await fwComm.GetYAxisDpiForAllLevels();
                    break;
                case DpiAxis.Both:
                    dpisX = await fwComm.GetXAxisDpiForAllLevels();
                    dpisY = await fwComm.GetYAxisDpiForAllLevels();
                    break;
                default:
                    // Values other than X, Y and Both throw before the active level is read.
                    throw new InvalidEnumArgumentException("Axis invalid");
            }
            
            var dpiLevel = await fwComm.GetDpiLevel();

            return new DpiSetting()
            {
                Level = new DpiLevelSetting{Value = dpiLevel },
                ValueX = dpisX.ToList(),
                ValueY = dpisY.ToList()
            };
        }

        private async Task<PollingRateConfiguration> GetPollingRateConfiguration(IFirmwareCommunication firmwareComm,
            StaticMouseInformation mouseCapabilities)
        {
            var currentPollingRateRaw = await firmwareComm.GetPollingRate().ConfigureAwait(false);
            // Without capability data the available list is empty, while the current rate is still
            // passed on raw.
            var availablePollings = mouseCapabilities.MouseCapabilities?.AvailablePollingrates ?? new int[]{};
            return new PollingRateConfiguration(currentPollingRateRaw, availablePollings);
        }
    }
}
