/*
 * Mutable volume state with separate output and input levels as doubles and a separate mute state
 * for each direction.
 */
using Altevex.AltevexApplication.Abstractions;

namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class VolumeConfiguration
{
    public double OutputVolume { get; set; }
    public double InputVolume { get; set; }
    public MuteState OutputMute { get; set; }
    public MuteState InputMute { get; set; }
}
