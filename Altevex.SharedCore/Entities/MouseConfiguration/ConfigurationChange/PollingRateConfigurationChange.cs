namespace Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

/// <summary>
/// Sets the polling rate, one of the rates the mouse offers.
/// </summary>
public class PollingRateConfigurationChange
{
    public PollingRateConfigurationChange(int pollingRate)
    {
        PollingRate = pollingRate;
    }

    public int PollingRate { get; }
}
