/*
 * Decodes a raw device payload into an event object. Status payloads become
 * DeviceStatusChangedEvent, software function payloads become DeviceCallbackEvent, and any other
 * leading byte throws. The pid is formatted as lowercase four-digit hex, so pid 26 becomes "001a".
 * The code reads fixed indices up to 4 and relies on the caller having checked the length.
 */
using System;

namespace Altevex.BackgroundProcess.DeviceCallback.Events
{
    internal static class DeviceEventFactory
    {
        private const int CommandByteIndex = 0;
        private const int SourceByteIndex = 2;
        private const int ProfileCommand = 32;
        private const int ProfileComandOther = 1;
        private const int DpiCommand = 176;

        /// <summary>
        /// Dispatch depends on byte 0 only. Status bytes are checked first and return early, so the
        /// switch below sees only the remaining leading values.
        /// </summary>
        internal static IDeviceCallbackEvent CreateEventFromByteArray(int pid, byte[] info)
        {

            //if it's hardware device status
            if(info[0] == 0xE6 || info[0] == 0x03)
            {
                return CreateDeviceStatusEvent(pid, info);
            }

            var callbackType = CallbackActionType.Unknown;
            WheelValue? wheelValue = null;
            // Volume and mute values are never set on this path and stay null in every returned
            // event.
            WheelValue? volumeWheelValue = null;
            MuteValue? micMuteValue = null;
            
            //current commands dealt with within this class
            //	SoftwareFunction = 0xE2
            //  DeviceStatus     = 0xE6
            switch (info[0])
            {
                case 0xE2: // 226: SoftwareFunction

                    #region EncoderWheel action

                    callbackType = CallbackActionType.EncoderWheel;

                    // Only byte 4 decides the direction: 0x01 gives WheelUp and 0x02 gives
                    // WheelDown. Any other value leaves the wheel value null and downgrades the
                    // type to Unknown, but an event is still returned. Example: bytes E2 .. .. ..
                    // 02 give EncoderWheel with WheelDown.
                    switch (info[4]) //Sub function repeated idx 4
                    {
                        case 0x01: //ScrollUp action 1
                            wheelValue = WheelValue.WheelUp;
                            break;
                        case 0x02: //ScrollDown action 2
                            wheelValue = WheelValue.WheelDown;
                            break;
                        default:
                            callbackType = CallbackActionType.Unknown;
                            break;
                    }

                    #endregion

                    break;

                default:
                    throw new ArgumentException($"Unknown event payload {info}");
            }


            return new DeviceCallbackEvent(pid.ToString("x4"), callbackType, wheelValue, volumeWheelValue, micMuteValue);
        }

        private static IDeviceCallbackEvent CreateDeviceStatusEvent(int pid, byte[] info)
        {
            var pidString = pid.ToString("x4");
            CallbackActionType callbackType;
            ConnectionValue? connectionStatus = null;
            int? profileValue = null;
            int? dpiValue = null;

            // A 0x03 payload reads byte 2 as the sub-kind and byte 3 as the value. 0x20 or 0x01
            // give a profile change, 0xB0 gives a DPI change, and anything else gives Unknown with
            // both values null. Example: bytes 03 .. 20 02 give ProfileChange with profile 2.
            if(info[0] == 0x03)
            {
                if (info[2] == 0x20 || info[2] == 0x01)
                {
                    callbackType = CallbackActionType.ProfileChange;
                    profileValue = info[3];
                }
                else if (info[2] == 0xB0)
                {
                    callbackType = CallbackActionType.DpiChange;
                    dpiValue = info[3];
                }
                else
                {
                    callbackType = CallbackActionType.Unknown;
                }
            }else if(info[0] == 0xE6)
            {
                switch (info[2])
                {
                    #region Connection status

                    case 0x04: // 230: DeviceStatus connectionstatus

                        callbackType = CallbackActionType.ConnectionStatus;
                        connectionStatus = info[4] > 0 ? ConnectionValue.Connected : ConnectionValue.Disconnected; //Sub function repeated idx 4
                        break;

                    #endregion

                    #region battery status

                    // Battery status only sets the type; no battery level is read from the
                    // payload.
                    case 0x03:
                        
                        callbackType = CallbackActionType.BatteryStatus;

                        break;
                    #endregion

                    default:
                        callbackType = CallbackActionType.Unknown;
                        break;
                }
            }else
            {
                callbackType = CallbackActionType.Unknown;
            }

           
            return new DeviceStatusChangedEvent(pidString, callbackType, connectionStatus, profileValue, dpiValue);
        }

    }
}
