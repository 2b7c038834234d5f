namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    /// <summary>
    /// The picture an update step shows for an action the user has to take.
    /// </summary>
    public enum ActionImageType
    {
        ConnectHeadset,
        ReplugDongle,
        ReplugMouse
    }
}
