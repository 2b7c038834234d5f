/*
 * Mutable mic-monitoring setting: a double level and an on/off flag.
 */
namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class VariableMicMonitoringConfiguration
{
    public double Level { get; set; }
    public bool Active { get; set; }
}
