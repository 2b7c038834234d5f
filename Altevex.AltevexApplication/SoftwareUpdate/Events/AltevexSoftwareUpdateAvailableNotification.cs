using System;
using MediatR;

namespace Altevex.AltevexApplication.SoftwareUpdate.Events;

/// <summary>
/// Published when a newer application release is offered: its version, its absolute download
/// location and whether installing it is necessary.
/// </summary>
public class AltevexSoftwareUpdateAvailableNotification : INotification
{
    public AltevexSoftwareUpdateAvailableNotification(string version, Uri location, bool isNecessary)
    {
        Version = version;
        Location = location;
        IsNecessary = isNecessary;
    }

    public string Version { get; }
    public Uri Location { get; }
    public bool IsNecessary { get; }
}
