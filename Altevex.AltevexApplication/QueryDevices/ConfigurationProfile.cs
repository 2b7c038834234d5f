/*
 * Named profile with per-device light settings keyed by string and an untyped macro configuration
 * kept as a public field.
 */
using System.Collections.Generic;

namespace Altevex.AltevexApplication.QueryDevices
{
    public class ConfigurationProfile
    {
        public string ProfileName { get; set; }

        public Dictionary<string, LightSettings> DevicesLightSettings { get; set; }
        public object MacroConfiguration;
    }
}
