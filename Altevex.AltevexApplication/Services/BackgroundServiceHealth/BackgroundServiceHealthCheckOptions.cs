namespace Altevex.AltevexApplication.Services.BackgroundServiceHealth;

/// <summary>
/// Options bound for the startup health check service; only the delay is read.
/// </summary>
public class BackgroundServiceHealthCheckOptions
{
    /// <summary>
    ///     Delay in ms until the startup has completed
    /// </summary>
    public int StartupDelay { get; set; }
}
