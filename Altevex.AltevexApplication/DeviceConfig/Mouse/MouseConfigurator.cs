/*
 * Turns requests keyed by a device GUID into calls on the firmware communication object for that
 * device. Every public method that reaches the device starts with GetDeviceComunication, which
 * maps the GUID to a product id and then to an IFirmwareCommunication through the shared
 * IDeviceStateCollections. Both lookups must succeed before any device call is made. Reads gather
 * several firmware queries into one configuration object, while writes forward a single setting
 * and hand the firmware's boolean result back. Apart from the injected collections the class keeps
 * no state, so concurrent calls share only what those collections and the firmware layer share.
 */
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.SharedCore.Abstractions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.DeviceConfig.Mouse
{
    /// <summary>
    /// Provides an API to configure mouse devices.
    /// </summary>
    /// <seealso cref="Altevex.AltevexApplication.DeviceConfig.Mouse.IMouseConfigurator" />
    public class MouseConfigurator : IMouseConfigurator
    {
        /// <summary>
        /// Source of both the device metadata and the firmware channel; every device-facing method
        /// depends on it, and only the constructor assigns it.
        /// </summary>
        private IDeviceStateCollections _deviceStateCollections;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseConfigurator"/> class.
        /// </summary>
        /// <param name="deviceStateCollections">The device state collections.</param>
        public MouseConfigurator(IDeviceStateCollections deviceStateCollections)
        {
            // A null argument is not rejected here; it only shows up on the first device lookup.
            _deviceStateCollections = deviceStateCollections;
        }


        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>Task&lt;MouseConfiguration&gt;.</returns>
        public async Task<MouseConfiguration> GetMouseConfiguration(Guid deviceId)
        {
            var fwComm = await GetDeviceComunication(deviceId);
            StaticDeviceInformation device = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);

            // The device must describe mouse capabilities. For any other capability type this as
            // cast yields null, and the member accesses in the initializer below then throw a
            // NullReferenceException.
            var mouseCapabilities = device.DeviceCapabilities as StaticMouseInformation;
            // The initializer awaits its firmware queries one after another in the order written:
            // angle snapping, polling rate, DPI (both axis tables and the level), then lift-off
            // distance. Polling rates fall back to an empty array when the capabilities have none.
            // Power saving, automatic standby and zero debounce are not queried and are always
            // reported as inactive.
            MouseConfiguration mouseConfiguration = new MouseConfiguration
            {
                AngleSnappingConfiguration = new AngleSnappingConfiguration(await fwComm.GetAngleSnapping()),
                PollingRateConfiguration = new PollingRateConfiguration(await fwComm.GetPollingRate(), mouseCapabilities.MouseCapabilities?.AvailablePollingrates ?? new int[] { }),
                SensorDpi = await GetDpi(DpiAxis.Both, fwComm),
                LiftOffDistance = new LiftOffDistanceConfiguration() { Level = await fwComm.GetLod() },
                MouseInformation = new StaticMouseInformation() { DeviceCapabilityInformation = mouseCapabilities.DeviceCapabilityInformation, MouseCapabilities = mouseCapabilities.MouseCapabilities },
                PowerSavingConfiguration = new MousePowerSavingConfiguration() { Active = false },
                AutomaticStandbyConfiguration = new MouseAutomaticStandbyConfiguration() { Active = false },
                ZeroDebounceConfiguration = new ZeroDebounceConfiguration() { Active = false }
            };

            return mouseConfiguration;
        }

        /// <summary>
        /// Changes the angle configuration.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="change">The change.</param>
        /// <returns><c>true</c> if the change was successfully, <c>false</c> otherwise</returns>
        public async Task<bool> ChangeAngleSnapingConfiguration(Guid deviceId, AngleSnappingConfigurationChange change)
        {
            var fwComm = await GetDeviceComunication(deviceId);
            // Any change value other than SetActive, not only an explicit deactivate value, turns
            // angle snapping off.
            bool shouldActive = change == AngleSnappingConfigurationChange.SetActive;

            return await fwComm.SetAngleSnapping(shouldActive);
        }

        /// <summary>
        /// Changes the DPI configuration.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="change">The change.</param>
        /// <returns><c>true</c> if the change was successfully, <c>false</c> otherwise</returns>
        public async Task<bool> ChangeDpiConfiguration(Guid deviceId, DpiConfigurationChange change)
        {
            var fwComm = await GetDeviceComunication(deviceId);

            // A request with several LevelDpi entries rewrites the whole table for each selected
            // axis. Only the entries' DpiSensitivity values are sent, in sequence order; their
            // Level fields are not used in this branch, so sequence order alone decides which
            // level gets which value.
            if (change.IsChangeRequestForAllLayers)
            {
                // Both results start as true, so an axis that is not selected never makes the
                // combined result fail.
                bool xAxisResult = true;
                bool yAxisResult = true;

                if (change.HasChangeForAxisX)
                {
                    // For example, entries with values 400, 800 and 1600 send the array [400, 800,
                    // 1600], whatever their Level numbers are.
                    xAxisResult = await fwComm.SetXAxisDpiForAllLevels(change.LevelDpiChanges.Select(x => x.DpiSensitivity).ToArray());
                }

                if (change.HasChangeForAxisY)
                {
                    yAxisResult = await fwComm.SetYAxisDpiForAllLevels(change.LevelDpiChanges.Select(x => x.DpiSensitivity).ToArray());
                }

                // True only when every axis that was written reported success; the Y write still
                // runs even if the X write failed.
                return xAxisResult && yAxisResult;
            }
            else
            {
                // Single-level path: exactly one entry is expected, and Single throws
                // InvalidOperationException when the sequence is empty.
                bool yAxisResult = true;
                bool xAxisResult = true;

                if (change.HasChangeForAxisX)
                {
                    // Each Single call enumerates the sequence again, four times in all when both
                    // axes are selected.
                    yAxisResult = await fwComm.SetXAxisDpiForLevel(change.LevelDpiChanges.Single().Level, change.LevelDpiChanges.Single().DpiSensitivity);
                }

                if (change.HasChangeForAxisY)
                {
                    xAxisResult = await fwComm.SetYAxisDpiForLevel(change.LevelDpiChanges.Single().Level, change.LevelDpiChanges.Single().DpiSensitivity);
                }

                // Same combination rule as the all-levels branch: a skipped axis counts as
                // success.
                return yAxisResult && xAxisResult;
            }
        }

        /// <summary>
        /// Changes the DPI level configuration.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="selectedDpiLevel">The selected DPI level.</param>
        /// <returns><c>true</c> if the change was successfully, <c>false</c> otherwise</returns>
        public async Task<bool> ChangeDpiLevelConfiguration(Guid deviceId, int selectedDpiLevel)
        {
            var fwComm = await GetDeviceComunication(deviceId);
            // The level index is passed through as is; this method adds no range check.
            return await fwComm.SetDpiLevel(selectedDpiLevel);
        }

        /// <summary>
        /// Changes the polling rate configuration.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="change">The change.</param>
        /// <returns><c>true</c> if the change was successfully, <c>false</c> otherwise</returns>
        public async Task<bool> ChangePollingRateConfiguration(Guid deviceId, int change)
        {
            var fwComm = await GetDeviceComunication(deviceId);
            // The integer is forwarded as is, with no check against the device's available polling
            // rates.
            return await fwComm.SetPollingRate(change);
        }

        /// <summary>
        /// Changes the lift-off distance; the level written is the one GetLod reads back.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="change">The change.</param>
        /// <returns><c>true</c> if the change was successfully, <c>false</c> otherwise</returns>
        public async Task<bool> ChangeLiftoffDistanceConfiguration(Guid deviceId, LiftoffDistanceConfigurationChange change)
        {
            var fwComm = await GetDeviceComunication(deviceId);

            // The enum's underlying integer is the level sent to the firmware, so renumbering or
            // reordering the LiftoffDistanceConfigurationChange members changes what is written.
            return await fwComm.SetLod((int)change);
        }

        /// <summary>
        /// Zero debounce is not supported by the firmware communication (it is always reported as
        /// inactive), so this changes nothing and reports false.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="change">The change.</param>
        /// <returns>Always <c>false</c>.</returns>
        public Task<bool> ChangeZeroDebounceConfiguration(Guid deviceId, bool change)
        {
            // Completes synchronously without any device lookup, so it returns false even for an
            // unknown device id.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Gets the devices communication.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>Task&lt;IFirmwareCommunication&gt;.</returns>
        private async Task<IFirmwareCommunication> GetDeviceComunication(Guid deviceId)
        {
            // The GUID is first mapped to the product id that keys the firmware channel lookup.
            // Nothing is cached, so every public call repeats both lookups.
            var shared = await _deviceStateCollections.GetPidFromDeviceId(deviceId);
            IFirmwareCommunication fwComm = await _deviceStateCollections.GetFirmwareCommunicationForPid(shared);

            return fwComm;
        }

        /// <summary>
        /// Builds the DPI snapshot. An axis that is not requested keeps its default five-element
        /// array of zeros, so for DpiAxis.X the Y list comes back as five zeros rather than empty.
        /// Any other enum value throws InvalidEnumArgumentException before the level is read.
        /// </summary>
        private async Task<DpiSetting> GetDpi(DpiAxis axis, IFirmwareCommunication fwComm)
        {
            int[] dpisX = new int[5];
            int[] dpisY = new int[5];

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
                    throw new InvalidEnumArgumentException("Axis invalid");
            }

            // The active level is always read after the tables, whichever axes were fetched.
            int dpiLevel = await fwComm.GetDpiLevel();

            // ToList builds new lists, so the returned setting does not share storage with the
            // arrays the firmware returned.
            DpiSetting dpi = new DpiSetting()
            {
                Level = new DpiLevelSetting() { Value = dpiLevel },
                ValueX = dpisX.ToList(),
                ValueY = dpisY.ToList()
            };

            return dpi;
        }



    }
}
