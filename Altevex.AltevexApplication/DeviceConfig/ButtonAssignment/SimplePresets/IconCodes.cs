namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    /// <summary>
    /// Icon font codes shared by whole groups of presets.
    /// </summary>
    public enum IconCodes
    {
        Keyboard = 0xE912
    }
}
