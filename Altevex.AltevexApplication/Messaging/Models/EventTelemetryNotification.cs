using System.Collections.Generic;
using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

/// <summary>
/// A named telemetry event with its properties; the properties are empty when none are given.
/// </summary>
public class EventTelemetryNotification : INotification
{
    public EventTelemetryNotification(string eventName, IDictionary<string, string> eventProperties = null)
    {
        EventName = eventName;
        EventProperties = eventProperties ?? new Dictionary<string, string>();
    }

    public string EventName { get; }
    public IDictionary<string, string> EventProperties { get; }
}
