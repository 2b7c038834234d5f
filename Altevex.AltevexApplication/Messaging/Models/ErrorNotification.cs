using System;
using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

/// <summary>
/// Reports an error to whoever shows or logs errors, with an optional exception.
/// </summary>
public class ErrorNotification : INotification
{
    public ErrorNotification(string message, Exception exception = null)
    {
        Message = message;
        Exception = exception;
    }

    public string Message { get; }
    public Exception Exception { get; }
}
