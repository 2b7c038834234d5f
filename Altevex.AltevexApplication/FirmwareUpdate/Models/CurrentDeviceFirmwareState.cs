/*
 * Holds a device's PID, the firmware version read from it and the latest firmware offered for it,
 * and classifies that pair into a DeviceFirmwareState. The constructor rejects a null offer, then
 * calls DetermineDeviceState once. Every property is get-only, so the state is fixed at creation,
 * and IsDeviceStateUpdateAvailable is derived from that stored value.
 */
using System;

namespace Altevex.AltevexApplication.FirmwareUpdate.Models
{
    public class CurrentDeviceFirmwareState
    {
        /// <summary>
        /// Version 0 marks a version that could not be read. Paired with an offer whose update type
        /// is Unknown, it makes DetermineDeviceState return UnknownDevice.
        /// </summary>
        public static readonly int UnknownVersion = 0;
        /// <summary>
        /// Returned by the cache for PIDs it has not seen.
        /// </summary>
        public static readonly CurrentDeviceFirmwareState UnknownState = new CurrentDeviceFirmwareState(string.Empty, UnknownVersion, AvailableDeviceFirmware.Unknown);

        public CurrentDeviceFirmwareState(string pid, int currentVersion, AvailableDeviceFirmware latestVersion)
        {
            Pid = pid;
            CurrentVersionOnDevice = currentVersion;

            if (latestVersion == null)
            {
                throw new ArgumentNullException("LatestVersion in CurrentDeviceFirmwareState can not be null.");
            }

            LatestVersion = latestVersion;
            // Computed once here; because DeviceState is get-only, a newly read version needs a
            // new instance.
            DeviceState = DetermineDeviceState(currentVersion, latestVersion);
        }
        public string Pid { get; }
        public int CurrentVersionOnDevice { get; }
        public DeviceFirmwareState DeviceState { get; }
        /// <summary>
        /// Counts every state except the three listed. Of the states DetermineDeviceState can
        /// return, that leaves only CriticalUpdateAvailable and UpdateAvailable.
        /// </summary>
        public bool IsDeviceStateUpdateAvailable => DeviceState != DeviceFirmwareState.UnknownDevice && DeviceState != DeviceFirmwareState.UnknownVersion && DeviceState != DeviceFirmwareState.DeviceUpToDate;
        public AvailableDeviceFirmware LatestVersion { get; }

        /// <summary>
        /// Compares by reference with Unknown first, then by version. For example, current 5 and
        /// latest 7 of type Critical gives CriticalUpdateAvailable, while current 8 and latest 7
        /// gives UnknownVersion.
        /// </summary>
        private static DeviceFirmwareState DetermineDeviceState(int currentVersion, AvailableDeviceFirmware latestVersion)
        {
            if(latestVersion == null || latestVersion == AvailableDeviceFirmware.Unknown)
            {
                return DeviceFirmwareState.UnknownDevice;
            }
            // For example, current 0 with an Unknown-type offer of version 3 gives UnknownDevice
            // here, not UnknownVersion from the switch below.
            if (latestVersion.UpdateType == FirmwareUpdateType.Unknown && currentVersion == CurrentDeviceFirmwareState.UnknownVersion)
            {
                return DeviceFirmwareState.UnknownDevice;
            }

            // Equal versions are up to date whatever the update type, so current 7 and latest 7
            // gives DeviceUpToDate.
            if (currentVersion == latestVersion.UpdateVersion)
            {
                return DeviceFirmwareState.DeviceUpToDate;
            }
            if (currentVersion < latestVersion.UpdateVersion)
            {
                return latestVersion.UpdateType switch
                {
                    FirmwareUpdateType.Unknown => DeviceFirmwareState.UnknownVersion,
                    FirmwareUpdateType.Critical => DeviceFirmwareState.CriticalUpdateAvailable,
                    FirmwareUpdateType.Bugfix => DeviceFirmwareState.UpdateAvailable,
                    FirmwareUpdateType.Feature => DeviceFirmwareState.UpdateAvailable,
                    FirmwareUpdateType.Improvement => DeviceFirmwareState.UpdateAvailable,
                    _ => DeviceFirmwareState.UnknownVersion
                };
            }

            // Reached when the device holds a newer version than the one offered online.
            return DeviceFirmwareState.UnknownVersion;
        }

    }
}
