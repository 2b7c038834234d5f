using MediatR;

namespace Altevex.AltevexApplication.SoftwareUpdate.Events;

/// <summary>
/// Outcome of an application release download: whether it succeeded and where the file was put.
/// </summary>
public class AltevexSoftwareUpdateDownloadResult : INotification
{
    public AltevexSoftwareUpdateDownloadResult(bool success, string location)
    {
        Success = success;
        Location = location;
    }

    public bool Success { get; }
    public string Location { get; }
}
