namespace Altevex.SharedCore
{
    /// <summary>
    /// What a software light effect lets the user change, and whether it reacts to events.
    /// </summary>
    public class SoftwareLightEffectConfigurationCapabilities
    {
        public bool CanTakeEvents { get; set; }

        public bool IsBrightnessConfigurable { get; set; }

        public bool IsColorConfigurable { get; set; }

        public bool IsSpeedConfigurable { get; set; }
    }
}
