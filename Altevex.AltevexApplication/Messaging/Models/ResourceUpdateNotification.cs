using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

/// <summary>
/// Published when the resources (images) of a device, named by its display name, were updated.
/// </summary>
public class ResourceUpdateNotification : INotification
{
    public ResourceUpdateNotification(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
