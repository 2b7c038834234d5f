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
        /// Simple, a new headset profile's preset, is Game, the preset the audio layer reads back
        /// when no 3D mode is set (a number of its own would select no mode there and switch 3D
        /// audio on instead). Auto has no firmware number in the code; its value is assigned here.
        /// </summary>
        Simple = Game,
        Auto = 4
    }
}
