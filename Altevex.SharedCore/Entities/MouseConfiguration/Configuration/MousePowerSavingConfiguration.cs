namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// Whether the mouse's power saving is on.
    /// </summary>
    public class MousePowerSavingConfiguration
    {
        public bool Active { get; set; }
    }
}
