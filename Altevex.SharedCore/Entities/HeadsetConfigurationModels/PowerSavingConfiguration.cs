namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Whether power saving is on.
    /// </summary>
    public class PowerSavingConfiguration
    {
        /// <summary>
        /// Stands in for a device without power saving.
        /// </summary>
        public static readonly PowerSavingConfiguration Invalid = new PowerSavingConfiguration();

        public bool Active { get; set; }
    }
}
