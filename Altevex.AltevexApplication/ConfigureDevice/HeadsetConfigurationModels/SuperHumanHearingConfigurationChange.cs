/*
 * Immutable counterpart of the SuperHuman Hearing configuration: the same three values, but fixed
 * at construction so a change cannot be altered later.
 */
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class SuperHumanHearingConfigurationChange
{
    public SuperHumanHearingConfigurationChange(bool active, double level,
        SuperHumanHearingPreset preset)
    {
        Active = active;
        Level = level;
        Preset = preset;
    }

    public bool Active { get; }
    public double Level { get; }
    public SuperHumanHearingPreset Preset { get; }
}
