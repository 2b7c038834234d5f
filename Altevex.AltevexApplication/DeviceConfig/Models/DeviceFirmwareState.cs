using System;

namespace Altevex.AltevexApplication.DeviceConfig.Models
{
    /// <summary>
    /// Kept only so old callers still compile; new code uses the FirmwareUpdate types.
    /// </summary>
    [Obsolete("The classes in the FirmwareUpdate namespace should be used instead")]
    public enum DeviceFirmwareState
    {
        Unknown = 0,
        UpToDate,
        UpdateAvailable,
        /// <summary>
        /// The device runs the firmware of the current package, i.e. it is up to date.
        /// </summary>
        CurrentPackage = UpToDate
    }
}
