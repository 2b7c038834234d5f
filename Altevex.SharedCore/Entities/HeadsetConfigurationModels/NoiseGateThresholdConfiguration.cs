namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Microphone noise gate: whether it is on and its threshold level.
    /// </summary>
    public class NoiseGateThresholdConfiguration
    {
        /// <summary>
        /// Stands in for a headset without noise gate.
        /// </summary>
        public static readonly NoiseGateThresholdConfiguration Invalid = new NoiseGateThresholdConfiguration();

        public bool Active { get; set; }

        public double Level { get; set; }
    }
}
