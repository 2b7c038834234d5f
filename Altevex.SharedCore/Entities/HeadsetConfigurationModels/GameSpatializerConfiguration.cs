namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Whether the game spatializer is on.
    /// </summary>
    public class GameSpatializerConfiguration
    {
        /// <summary>
        /// Stands in for a headset without game spatializer.
        /// </summary>
        public static readonly GameSpatializerConfiguration Invalid = new GameSpatializerConfiguration();

        public bool Active { get; set; }
    }
}
