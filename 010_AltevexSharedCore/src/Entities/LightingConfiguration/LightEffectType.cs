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
        ColorWave = 10
    }
}
