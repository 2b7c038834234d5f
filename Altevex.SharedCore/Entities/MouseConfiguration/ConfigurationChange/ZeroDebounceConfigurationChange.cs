namespace Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

/// <summary>
/// Values start at 1 like AngleSnappingConfigurationChange, so a default of 0 matches neither.
/// </summary>
public enum ZeroDebounceConfigurationChange
{
    /// <summary>
    /// Sets zero debounce to active.
    /// </summary>
    SetActive = 1,

    /// <summary>
    /// Sets zero debounce to inactive.
    /// </summary>
    SetInactive = 2,
}
