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
        UnknownError = 100
    }
}
