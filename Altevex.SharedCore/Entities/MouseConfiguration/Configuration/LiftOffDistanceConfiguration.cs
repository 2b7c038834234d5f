namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// The lift-off distance level the device reports.
    /// </summary>
    public class LiftOffDistanceConfiguration
    {
        public int Level { get; set; }
    }
}
