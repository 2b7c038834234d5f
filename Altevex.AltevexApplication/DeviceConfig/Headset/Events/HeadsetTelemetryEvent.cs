using System.Collections.Generic;
using Altevex.AltevexApplication.Messaging.Models;

namespace Altevex.AltevexApplication.DeviceConfig.Headset.Events
{
    /// <summary>
    /// This gets sent when the user makes changes to the Headset settings in app. Details can okly be low risk infomation and not user input.
    /// </summary>
    public class HeadsetTelemetryEvent : EventTelemetryNotification
    {
        /// <summary>
        /// Event name shared by every headset setting change; the three property keys below are the
        /// only details attached to it.
        /// </summary>
        public const string HeadsetConfigEventName = "user_headset_configuration_change";
        private const string EventPropertyDevicePid = "devicePid";
        private const string EventPropertyChangedDeviceSetting = "changedSetting";
        private const string EventPropertyDeviceSettingNewValue = "newValue";

        /// <summary>
        /// This constructor is need for unit test purpose only. Use the static Create() method to build a new event
        /// </summary>
        public HeadsetTelemetryEvent(IDictionary<string, string> eventProps) : base(HeadsetConfigEventName, eventProps)
        {
        }

        /// <summary>
        /// Create an event with the 3 parameters set
        /// </summary>
        public static HeadsetTelemetryEvent Create(string devicePid, string settingName, string newValue)
        { 

            // Values go into the telemetry payload as given, so callers must pass only low-risk
            // values and never raw user input.
            var pressEvent = new Dictionary<string, string>
            {
                { EventPropertyDevicePid, devicePid },
                { EventPropertyChangedDeviceSetting, settingName },
                { EventPropertyDeviceSettingNewValue, newValue }
            };
             // Routes through the public constructor so every event carries the same name and key
             // set.
             return new HeadsetTelemetryEvent(pressEvent);
        }

    }
}
