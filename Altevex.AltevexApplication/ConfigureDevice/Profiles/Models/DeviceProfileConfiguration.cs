namespace Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;

/// <summary>
/// The stored profiles of a device; querying them is not supported by the application facade, so
/// it carries no data yet.
/// </summary>
public class DeviceProfileConfiguration
{
}
