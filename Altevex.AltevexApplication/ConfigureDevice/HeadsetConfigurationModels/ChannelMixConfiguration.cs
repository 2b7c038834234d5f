/*
 * Mutable holder for a single channel-mix level stored as a double.
 */
namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class ChannelMixConfiguration
{
    public double Level { get; set; }
}
