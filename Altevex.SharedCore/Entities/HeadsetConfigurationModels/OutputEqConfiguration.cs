namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// The value of one output equalizer band.
    /// </summary>
    public class OutputEqConfiguration
    {
        public OutputEqConfiguration(int band, double value)
        {
            Band = band;
            Value = value;
        }

        public int Band { get; }

        public double Value { get; }
    }
}
