namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// 3D audio presets provided by Waves. Values assigned in this enum are necessary for FW to recognize the preset
    /// </summary>
    public enum Waves3DAudioPreset
    {
        /// <summary>
        /// The firmware reads these numbers directly, so they must not change.
        /// </summary>
        Game = 0,
        Movie = 1,
        Music = 2,
        /// <summary>
        /// Presets without a firmware number in the code; these values are assigned here.
        /// </summary>
        Simple = 3,
        Auto = 4
    }
}
