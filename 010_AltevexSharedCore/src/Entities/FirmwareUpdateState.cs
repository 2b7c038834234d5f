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
        UnkownState = 100
    }
}
