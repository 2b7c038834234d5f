namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// New effect speed on the 0..1 scale of CustomLightSettings.EffectSpeed.
    /// </summary>
    public class LightEffectSpeedConfigurationChange : IConfigurationChange
    {
        public LightEffectSpeedConfigurationChange(double speed)
        {
            Speed = speed;
        }

        public double Speed { get; }
    }
}
