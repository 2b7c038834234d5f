namespace Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

/// <summary>
/// Values start at 1, so a default of 0 matches neither change and must be treated as unset.
/// </summary>
public enum AngleSnappingConfigurationChange
{
    /// <summary>
    /// Sets the angle snapping functionality to active.
    /// </summary>
    SetActive = 1,

    /// <summary>
    /// Sets the angle snapping functionality to inactive.
    /// </summary>
    SetInactive = 2,

    /// <summary>
    /// Other names for the same two changes.
    /// </summary>
    Activate = SetActive,
    ON = SetActive,
    OFF = SetInactive,
}
