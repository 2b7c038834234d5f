namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Automatic standby: whether it is on, what stays enabled in standby and the standby timer.
    /// </summary>
    public class AutomaticStandbyConfiguration
    {
        /// <summary>
        /// Stands in for a device without automatic standby.
        /// </summary>
        public static readonly AutomaticStandbyConfiguration Invalid = new AutomaticStandbyConfiguration();

        public bool Active { get; set; }

        public bool IlluminationEnabled { get; set; }

        public bool SensorEnabled { get; set; }

        public bool SecButtonsEnabled { get; set; }

        public int StandbyTimer { get; set; }
    }
}
