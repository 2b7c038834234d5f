namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// Whether the mouse's automatic standby is on.
    /// </summary>
    public class MouseAutomaticStandbyConfiguration
    {
        public bool Active { get; set; }
    }
}
