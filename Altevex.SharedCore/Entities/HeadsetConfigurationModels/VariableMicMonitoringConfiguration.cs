namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Microphone monitoring (hearing one's own voice): whether it is on and its level.
    /// </summary>
    public class VariableMicMonitoringConfiguration
    {
        public VariableMicMonitoringConfiguration(bool active, double level)
        {
            Active = active;
            Level = level;
        }

        /// <summary>
        /// Stands in for a headset without mic monitoring.
        /// </summary>
        public static readonly VariableMicMonitoringConfiguration Invalid = new VariableMicMonitoringConfiguration(false, 0);

        public bool Active { get; set; }

        public double Level { get; set; }
    }
}
