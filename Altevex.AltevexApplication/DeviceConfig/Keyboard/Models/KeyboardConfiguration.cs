/*
 * Holds a keyboard's configuration as a device-specific configuration: fixed keyboard information
 * given at construction, the active key assignments when known, and an optional standby setting.
 * Both constructors throw on a null argument, so KeyboardInformation is never null afterwards.
 * Configuration and AutomaticStandbyConfiguration can stay null or be replaced later.
 */
using System;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.MouseConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig.Keyboard.Models
{
    public class KeyboardConfiguration : IDeviceSpecificConfiguration
    {
        public KeyboardConfiguration(StaticKeyboardInformation keyboardInformation)
        {
            KeyboardInformation = keyboardInformation ?? throw new ArgumentNullException(nameof(keyboardInformation));
        }

        /// <summary>
        /// Also keeps the key assignments read from the keyboard for each layer.
        /// </summary>
        public KeyboardConfiguration(StaticKeyboardInformation keyboardInformation, ActiveKeyboardConfiguration configuration)
            : this(keyboardInformation)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public StaticKeyboardInformation KeyboardInformation { get; }

        public ActiveKeyboardConfiguration Configuration { get; set; }

        public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }
    }
}
