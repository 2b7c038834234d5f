namespace Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

/// <summary>
/// Selects the active DPI level.
/// </summary>
public class DpiLevelConfigurationChange
{
    public DpiLevelConfigurationChange(int activeLevel)
    {
        ActiveLevel = activeLevel;
    }

    public int ActiveLevel { get; }
}
