/*
 * Turns raw eight-byte device reports into typed messages and queues them on a channel for a
 * consumer elsewhere. The constructor exposes CallbackFunction as a delegate so a caller can
 * register it as a callback. Each call validates the report, drops button-release reports for
 * software functions, and writes a message built by CreateFromByteArray. That factory picks the
 * message kind from the report's first byte and fills only the fields that kind uses.
 */
using Microsoft.Extensions.Logging;
using System;
using MediatR;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceCallback
{
    public class DeviceCallback
    {
        /// <summary>
        /// Matched against byte 2 of a report; together with ButtonReleasedCode in byte 5 it marks
        /// a report that is discarded.
        /// </summary>
        public const byte SoftwareFunctionCode = 241;
        public const byte ButtonReleasedCode = 1;

        private Microsoft.Extensions.Logging.ILogger<DeviceCallback> _logger;
        private Channel<DeviceCallbackChannelMessage> _deviceCallbackChannel;
        private IMediator _mediator;

        public DeviceCallback(Channel<DeviceCallbackChannelMessage> deviceCallbackChannel, Microsoft.Extensions.Logging.ILogger<DeviceCallback> logger, IMediator mediator)
        {
            // The lambda captures this, so the delegate stays tied to this instance's channel.
            CallbackFunc = async (int pid, byte[] info) => await CallbackFunction(pid, info);

            _deviceCallbackChannel = deviceCallbackChannel;
            _logger = logger;
            _mediator = mediator;
        }

        public Func<int, byte[], Task> CallbackFunc { get; }

        public async Task CallbackFunction(int pid, byte[] info)
        {
            // Any other length throws before filtering, so the byte indexes used below (up to 5)
            // and in the factory (up to 4) are in range.
            if (info.Length != 8)
            {
                throw new ArgumentException("length of infoarray is not 8");
            }

            if (info[2] == SoftwareFunctionCode && info[5] == ButtonReleasedCode)
            {
                return;
            }
            // WriteAsync waits for room if the channel is bounded and full.
            await _deviceCallbackChannel.Writer.WriteAsync(DeviceCallbackChannelMessage.CreateFromByteArray( pid, info));
        }
    }

    public class DeviceCallbackChannelMessage
    {
        public string Pid { get; private set; }
        public CallbackActionType? ActionType { get; private set; }
        public ConnectionValue? ConnectedValue { get; private set; }
        public WheelValue? EncoderWheelValue { get; private set; }
        public WheelValue? VolumeWheelValue { get; private set; }
        public MuteValue? MicMuteValue { get; private set; }
        public int? ActiveProfile { get; private set; }
        /// <summary>
        /// Message type is chosen by the leading byte; unknown reports still produce a message with
        /// ActionType Unknown and all values null.
        /// </summary>
        public static DeviceCallbackChannelMessage CreateFromByteArray(int pid, byte[] info)
        {
            CallbackActionType callbackActionType = CallbackActionType.Unknown;
            ConnectionValue? connectionValue = null;
            WheelValue? encoderWheelValue = null;
            WheelValue? volumeWheelValue = null;
            MuteValue? micMuteValue = null;
            int? activeProfile = null;

            if (info[0] == 230) //230 connect state
            {
                callbackActionType = CallbackActionType.ConnectionStatus;
                // Any nonzero byte 4 counts as connected: 0 gives Disconnected and 7 gives
                // Connected.
                connectionValue = info[4] > 0 ? ConnectionValue.Connected : ConnectionValue.Disconnected;
            }
            if (info[0] == 226) //Encoderwheel 0xe2
            {
                callbackActionType = CallbackActionType.EncoderWheel;
                // Values other than 1 or 2 leave the wheel value null while the type stays
                // EncoderWheel.
                switch (info[4])
                {
                    case 0x01: encoderWheelValue = WheelValue.WheelUp; break;
                    case 0x02: encoderWheelValue = WheelValue.WheelDown; break;
                    default: break;
                }
            }
            if (info[0] == 3 && info[2] == 0x20)
            {
                callbackActionType = CallbackActionType.ProfileChange;
                // Byte 3 is one-based, so 1 gives profile 0 and 3 gives profile 2.
                activeProfile = info[3] - 1;
            }

            // Pid becomes four lowercase hex digits, so 4660 gives "1234".
            return new DeviceCallbackChannelMessage()
            {
                Pid = pid.ToString("x4"),
                ActionType = callbackActionType,
                ConnectedValue = connectionValue,
                ActiveProfile = activeProfile,
                EncoderWheelValue = encoderWheelValue,
                MicMuteValue = micMuteValue,
                VolumeWheelValue = volumeWheelValue
            };
        }
    }
}
