/*
 * Mutable SuperHuman Hearing setting: an on/off flag, a double level and a selected preset, all
 * freely settable.
 */
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class SuperHumanHearingConfiguration
{
    public bool Active { get; set; }
    public double Level { get; set; }
    public SuperHumanHearingPreset Preset { get; set; }
}
