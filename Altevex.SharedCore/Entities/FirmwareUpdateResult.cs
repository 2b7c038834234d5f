namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// Members without a value follow on from the one before, so ThirdPartyComponentMissing is 5
    /// and LoadingBinaryFileFailed is 11. Inserting a member would shift these numbers.
    /// </summary>
    public enum FirmwareUpdateResult
    {
        InProgress = 0,
        Success = 1,
        DeviceNotConnected = 2,
        DeviceStillUnderUpdating = 3,
        BinaryFileMissing = 4,
        ThirdPartyComponentMissing,
        VersionFileMissing,
        VersionFileDataIllegal,
        LoadingThirdPartyComponentFailed = 8,
        LoadingThirdPartyComponentFuncitonsFailed = 9,
        FirmwareChangeToUpdateModeFailed = 10,
        LoadingBinaryFileFailed,
        BinaryFileSizeError,
        DeviceChipModeError,
        WritingFirmwareImageFailed,
        VerifyingFirmwareImageFailed,
        UpdatingFirmwareVersionFailed,
        VerifyingFirmwareVersionFailed,
        UnknownError = 100,
        /// <summary>
        /// Not firmware result codes: Progress marks a report whose number is the progress only,
        /// FuFail a failed update and Aborted an update that was stopped. They stay clear of the
        /// codes 0 to 17 that the firmware library reports.
        /// </summary>
        Progress = 101,
        FuFail = 102,
        Aborted = 103,
        /// <summary>
        /// Other names: None (a running update without a result yet) is InProgress, FuSuccess is
        /// Success.
        /// </summary>
        None = InProgress,
        FuSuccess = Success
    }
}
