namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    public enum LightEffectType
    {
        /// <summary>
        /// There are gaps in the numbers, so values cannot be assumed to be in sequence.
        /// </summary>
        LightOff = 0,
        None = 1,
        Blinking = 2,
        Breathing = 3,
        Heartbeat = 4,
        Aimo = 9,
        ColorWave = 10,
        /// <summary>
        /// Effects without a number of their own in the code; the values after ColorWave are
        /// assigned here and are not confirmed by the firmware.
        /// </summary>
        ColorShift = 11,
        ReadopusCoolingLink = 12,
        Reactive = 13,
        /// <summary>
        /// Values the software uses for itself and never sends as an effect: a client override
        /// of the current effect, and the effect shown when a device supplies none.
        /// </summary>
        UserOverride = 254,
        Unsupported = 255,
        /// <summary>
        /// Other names for effects above: Off is LightOff, Static is None (no animation, so no
        /// speed), Breathe is Breathing, Wave is Heartbeat (shown as "HEARTBEAT") and GameZoneSync
        /// is the Aimo effect (9).
        /// </summary>
        Off = LightOff,
        Static = None,
        Breathe = Breathing,
        Wave = Heartbeat,
        GameZoneSync = Aimo
    }
}
