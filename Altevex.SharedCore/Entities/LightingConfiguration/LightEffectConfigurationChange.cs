namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// Switches the device to another light effect.
    /// </summary>
    public class LightEffectConfigurationChange : IConfigurationChange
    {
        public LightEffectConfigurationChange(LightEffectType lightEffect)
        {
            LightEffect = lightEffect;
        }

        public LightEffectType LightEffect { get; }
    }
}
