using System;

namespace Altevex.AltevexApplication.SoftwareUpdate.Commands;

/// <summary>
/// Asks to download the application release with the given version from the given location.
/// </summary>
public class DownloadAltevexSoftwareUpdateCommand
{
    public DownloadAltevexSoftwareUpdateCommand(string version, Uri location)
    {
        Version = version;
        Location = location;
    }

    public string Version { get; }
    public Uri Location { get; }
}
