namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// Where the device's platform library lies: its folder and its file name.
/// </summary>
public class HardwarePlatform
{
    public string PlatformDllPath { get; set; }
    public string DeviceDllName { get; set; }
}
