namespace Altevex.SharedCore.IPC;

/// <summary>
/// Defines event names used over SignalR between service and clients.
/// </summary>
public static class SignalRMessageNames
{
    /// <summary>
    /// These strings must match exactly on service and clients; renaming one silently stops that
    /// event from being received.
    /// </summary>
    public const string EncoderWheelMessage = "SendEncoderWheelCallback";
    public const string ConnectionMessage = "SendConnectionStatusChange";
    public const string DpiLevelMessage = "SendDpiLevelChange";
    public const string ProfileMessage = "SendProfileChange";
}
