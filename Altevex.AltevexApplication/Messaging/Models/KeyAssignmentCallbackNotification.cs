using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

/// <summary>
/// Published when a device reports a released button that carries a software function: the
/// device pid, the reported button state byte and the button id.
/// </summary>
public class KeyAssignmentCallbackNotification : INotification
{
    public KeyAssignmentCallbackNotification(int pid, int buttonState, int buttonId)
    {
        Pid = pid;
        ButtonState = buttonState;
        ButtonId = buttonId;
    }

    public int Pid { get; }
    public int ButtonState { get; }
    public int ButtonId { get; }
}
