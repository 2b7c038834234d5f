/*
 * Hub client contract for sending encoder wheel messages.
 */
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions.SignalR
{
    public interface IDeviceCallbackHubClient
    {
        Task SendEncoderWheelCallback(EncoderWheelSignalRMessage message);
    }
}
