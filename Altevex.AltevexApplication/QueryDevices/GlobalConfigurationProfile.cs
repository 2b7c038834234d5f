using System.Collections.Generic;

namespace Altevex.AltevexApplication.QueryDevices;

/// <summary>
/// Named profile that groups light settings per device key and a macro configuration.
/// </summary>
public class GlobalConfigurationProfile
{
    /// <summary>
    ///     Name of the Profile
    /// </summary>
    public string ProfileName { get; set; }

    /// <summary>
    ///     All settings specific for a device
    /// </summary>
    public Dictionary<string, LightSettings> DevicesLightSettings { get; set; }

    /// <summary>
    ///     Configuration of the macros
    /// </summary>
    public object MacroConfiguration;
}
