namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// Whether angle snapping is on.
    /// </summary>
    public class AngleSnappingConfiguration
    {
        public AngleSnappingConfiguration(bool active)
        {
            Active = active;
        }

        public bool Active { get; }
    }
}
