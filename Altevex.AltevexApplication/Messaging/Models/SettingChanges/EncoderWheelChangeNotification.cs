/*
 * MediatR notification with a PID string, a software function type and a double value for an
 * encoder wheel change; unlike its sibling notifications, its properties have public setters.
 */
using MediatR;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.Messaging.Models.SettingChanges;

public class EncoderWheelChangeNotification : INotification
{
    public EncoderWheelChangeNotification(string pid, SoftwareFunctionType type, double value)
    {
        Pid = pid;
        Type = type;
        Value = value;
    }

    public string Pid { get; set; }
    public SoftwareFunctionType Type { get; set; }
    public double Value { get; set; }
}
