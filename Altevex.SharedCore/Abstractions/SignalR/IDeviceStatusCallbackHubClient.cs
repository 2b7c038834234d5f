/*
 * Hub client contract with one send method per status message: profile change, DPI level change,
 * connection status change.
 */
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions.SignalR
{
    public interface IDeviceStatusCallbackHubClient
    {
        Task SendProfileChange(ProfileChangeSignalRMessage message);
        Task SendDpiLevelChange(DpiLevelChangeSignalRMessage message);
        Task SendConnectionStatusChange(ConnectionStatusChangeSignalRMessage message);
    }
}
