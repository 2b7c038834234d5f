namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// The gap before 100 leaves room for more states.
    /// </summary>
    public enum FirmwareUpdateState
    {
        InProgress,
        Finished,
        Error,
        UnkownState = 100,
        /// <summary>
        /// Stages between writing and finishing, and the idle state after an update ended.
        /// </summary>
        UploadDone = 3,
        VerifyFirmware = 4,
        FuIdle = 5,
        /// <summary>
        /// Other names: Running, FuInProgress and WriteFirmware are InProgress; Completed is
        /// Finished; Fail and Aborted are Error; Unknown is UnkownState.
        /// </summary>
        Running = InProgress,
        FuInProgress = InProgress,
        WriteFirmware = InProgress,
        Completed = Finished,
        Fail = Error,
        Aborted = Error,
        Unknown = UnkownState
    }
}
