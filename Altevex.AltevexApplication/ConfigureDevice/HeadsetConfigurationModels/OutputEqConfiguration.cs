/*
 * Pairs an equalizer band number with its value; the constructor sets both, and both stay writable
 * afterward.
 */
namespace Altevex.AltevexApplication.ConfigureDevice.HeadsetConfigurationModels;

public class OutputEqConfiguration
{
    public OutputEqConfiguration(int band, double value)
    {
        Band = band;
        Value = value;
    }

    public int Band { get; set; }
    public double Value { get; set; }
}
