/*
 * Mutable 3D audio setting holding the selected Waves preset and an on/off flag.
 */
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class Audio3DConfiguration
{
    public Waves3DAudioPreset Preset { get; set; }
    public bool Active { get; set; }
}
