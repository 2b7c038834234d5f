namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// The current polling rate and the rates the mouse offers.
    /// </summary>
    public class PollingRateConfiguration
    {
        public PollingRateConfiguration(int rate, int[] availableRates)
        {
            Rate = rate;
            AvailableRates = availableRates;
        }

        public int Rate { get; }

        public int[] AvailableRates { get; }
    }
}
