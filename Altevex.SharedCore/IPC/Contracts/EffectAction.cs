namespace Altevex.SharedCore.IPC.Contracts;

public enum EffectAction
{
    /// <summary>
    /// Indicates that a Keyboard effect click has started.
    /// </summary>
    Start = 0,

    /// <summary>
    /// Indicates that a Keyboard effect click has stopped.
    /// </summary>
    Stop = 1,

    /// <summary>
    /// Triggers an action to the effect handler.
    /// </summary>
    SendEvent = 2,

    /// <summary>
    /// Numeric values are part of the message contract, so new actions should be appended rather
    /// than inserted.
    /// </summary>
    SetDevices = 3,

    /// <summary>
    /// Sets the brightness for an effect.
    /// </summary>
    SetBrightness = 4,

    SetColors = 5,

    /// <summary>
    /// Turns the effect on or off for the devices in the contract; On and Off are the same
    /// actions under the names the client uses.
    /// </summary>
    Activate = 6,
    Deactivate = 7,
    On = Activate,
    Off = Deactivate
}
