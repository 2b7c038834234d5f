/*
 * Builds telemetry notifications for headset setting changes under one shared event name. Each
 * carries the device PID, the setting name and the new value as string properties.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.Messaging.Models;

namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels.Events;

public class HeadsetTelemetryEvent : EventTelemetryNotification
{
    public const string HeadsetConfigEventName = "user_headset_configuration_change";
    private const string EventPropertyDevicePid = "devicePid";
    private const string EventPropertyChangedDeviceSetting = "changedSetting";
    private const string EventPropertyDeviceSettingNewValue = "newValue";

    public HeadsetTelemetryEvent(IDictionary<string, string> eventProps) : base(HeadsetConfigEventName, eventProps)
    {
        
    }

    /// <summary>
    /// Values are stored as given, so a null argument becomes a null dictionary value; the three
    /// keys are fixed and distinct, so the initializer cannot add a duplicate key.
    /// </summary>
    public static HeadsetTelemetryEvent Create(string devicePid, string settingName, string newValue)
    {
        return new HeadsetTelemetryEvent(new Dictionary<string, string>
        {
            {EventPropertyDevicePid, devicePid},
            {EventPropertyChangedDeviceSetting, settingName},
            {EventPropertyDeviceSettingNewValue, newValue}
        });
    }
}
