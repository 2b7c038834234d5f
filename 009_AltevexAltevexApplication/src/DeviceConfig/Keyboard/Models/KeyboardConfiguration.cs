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
            // Keyboard information is required and fixed after construction; the standby settings
            // are optional and may stay null.
            KeyboardInformation = keyboardInformation ?? throw new ArgumentNullException(nameof(keyboardInformation));
        }

        public StaticKeyboardInformation KeyboardInformation { get; }

        public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }
    }
}
