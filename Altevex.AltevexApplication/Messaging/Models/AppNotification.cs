using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

/// <summary>
/// An informational message from the application.
/// </summary>
public class AppNotification : INotification
{
    public string Message { get; set; }
}
