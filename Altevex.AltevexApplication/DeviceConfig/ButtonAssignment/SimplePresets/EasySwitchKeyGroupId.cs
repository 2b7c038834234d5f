namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets
{
    /// <summary>
    /// Group byte of a simple preset's function code (the top byte of Code). Mouse keys, DPI,
    /// multimedia (shared with browser presets) and keyboard keys carry the group numbers the
    /// firmware codes use (1, 2, 3 and 12). Easy Shift and profile switching take numbers no other
    /// function type uses (5 and 8); the repository holds no firmware table for them.
    /// </summary>
    public enum EasySwitchKeyGroupId
    {
        MouseKeys = 1,
        Dpi = 2,
        Multimedia = 3,
        Easyshift = 5,
        ProfileSwitch = 8,
        KeyboardKeys = 12
    }
}
