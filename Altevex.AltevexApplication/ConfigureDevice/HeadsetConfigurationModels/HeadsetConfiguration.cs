/*
 * Gathers every headset setting group, the static headset information, volume and the output EQ
 * values into one device-specific configuration. All members are settable references with no
 * defaults, so any group left unassigned stays null, and OutputEqConfiguration holds plain doubles
 * without band numbers.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

/// <summary>
/// Implementing IDeviceSpecificConfiguration lets it be used anywhere that interface is expected,
/// as KeyboardConfiguration is.
/// </summary>
public class HeadsetConfiguration : IDeviceSpecificConfiguration
{
    public Audio3DConfiguration Audio3DConfiguration { get; set; }
    public SuperHumanHearingConfiguration SuperHumanHearingConfiguration { get; set; }
    public GameSpatializerConfiguration GameSpatializerConfiguration { get; set; }
    public ChannelMixConfiguration ChannelMixConfiguration { get; set; }
    public GameDialogLevelConfiguration GameDialogLevelConfiguration { get; set; }
    public NoiseGateThresholdConfiguration NoiseGateThresholdConfiguration { get; set; }
    public VariableMicMonitoringConfiguration VariableMicMonitoringConfiguration { get; set; }
    public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }
    public PowerSavingConfiguration PowerSavingConfiguration { get; set; }
    public StaticHeadsetInformation HeadsetInformation { get; set; }
    public VolumeConfiguration VolumeConfiguration { get; set; }
    public List<double> OutputEqConfiguration { get; set; }
}
