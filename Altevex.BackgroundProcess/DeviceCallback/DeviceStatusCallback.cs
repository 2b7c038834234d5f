/*
 * Turns raw 8-byte device payloads for a pid into events and writes each one to one of two
 * channels, chosen by event kind. The exposed delegate wraps CallbackFunction so it can be handed
 * to device code as a plain Func.
 */
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceCallback
{
    public class DeviceStatusCallback
    {
        public const byte SoftwareFunctionCode = 241;
        public const byte ButtonReleasedCode = 1;

        private ILogger<DeviceStatusCallback> _logger;

        private ICommandChannelWriter<DeviceCallbackEvent> _deviceCallbackChannel;

        private ICommandChannelWriter<DeviceStatusChangedEvent> _deviceStatusChannel;

        public DeviceStatusCallback(ICommandChannelWriter<DeviceCallbackEvent> deviceCallbackChannel,
            ICommandChannelWriter<DeviceStatusChangedEvent> statusChannel, ILogger<DeviceStatusCallback> logger)
        {
            
            CallbackFunc =  async (int pid, byte[] info) => await CallbackFunction(pid, info);

            _deviceCallbackChannel = deviceCallbackChannel;
            _deviceStatusChannel = statusChannel;
            _logger = logger;
        }


        public Func<int, byte[], Task> CallbackFunc { get; }

        public async Task CallbackFunction(int pid, byte[] info)
        {

            // Only 8-byte payloads pass. Anything else is logged and thrown back to whoever
            // invoked the delegate. This check also keeps the fixed index reads here and in the
            // event factory within range.
            if (info.Length != 8)
            {
                _logger.LogError($"Payload has incorrect length of {info.Length}, 8 bytes expected");
                throw new ArgumentException("length of infoarray is not 8");
            }

            if (info[2] == SoftwareFunctionCode && info[5] == ButtonReleasedCode)
            {
                //Don't report the release of software function triggering SoftwareFunctionCode
                return;
            }

            // The factory throws ArgumentException for leading bytes it does not handle, and that
            // exception leaves this method without being logged here.
            var callbackType = DeviceEventFactory.CreateEventFromByteArray(pid, info);


            //Write the callback event to the channel, it's up to the subscribers to make
            // sure it's read.
            switch(callbackType)
            {
                // Encoder events go to the callback channel and status events go to the status
                // channel. Any other event type is dropped silently. ConfigureAwait(false) lets
                // the continuation run without the caller's synchronization context.
                case DeviceCallbackEvent deviceCallbackEvent:
                    await _deviceCallbackChannel.WriteAsync(deviceCallbackEvent).ConfigureAwait(false);
                    break;
                case DeviceStatusChangedEvent deviceStatusChangedEvent:
                    await _deviceStatusChannel.WriteAsync(deviceStatusChangedEvent).ConfigureAwait(false);
                    break;
                default:
                    break;
            }
        }
    }
}
