namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Balance between game and chat audio.
    /// </summary>
    public class ChannelMixConfiguration
    {
        /// <summary>
        /// Stands in for a headset without channel mix.
        /// </summary>
        public static readonly ChannelMixConfiguration Invalid = new ChannelMixConfiguration();

        public double Level { get; set; }
    }
}
