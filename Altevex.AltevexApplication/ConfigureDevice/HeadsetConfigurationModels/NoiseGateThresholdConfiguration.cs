/*
 * Mutable noise-gate setting: an on/off flag and a double threshold level.
 */
namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class NoiseGateThresholdConfiguration
{
    public bool Active { get; set; }
    public double Level { get; set; }
}
