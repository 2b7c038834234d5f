/*
 * Couples a keyboard's static information with its active configuration, plus an optional
 * automatic-standby setting, as one device-specific configuration.
 */
using System;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.AltevexApplication.DeviceConfig.Keyboard.Models.Configuration;

namespace Altevex.AltevexApplication.ConfigureDevice.KeyboardConfigurationModels;

public class KeyboardConfiguration : IDeviceSpecificConfiguration
{
    public KeyboardConfiguration(StaticKeyboardInformation keyboardInformation,
        ActiveKeyboardConfiguration configuration)
    {
        // Both arguments are required, and null throws ArgumentNullException. KeyboardInformation
        // cannot change afterward, while Configuration can be replaced later.
        KeyboardInformation = keyboardInformation ?? throw new ArgumentNullException(nameof(keyboardInformation));
        Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
    }

    /// <summary>
    /// Device specification used to build out device setting controls. Also contains the device PID used when sending <see cref="ConfigureDeviceRequest"/>
    /// </summary>
    public StaticKeyboardInformation KeyboardInformation { get; }
    public ActiveKeyboardConfiguration Configuration { get; set; }
    /// <summary>
    /// The constructor does not set this, so it stays null until assigned.
    /// </summary>
    public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }
}
