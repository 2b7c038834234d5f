using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.SharedCore.IPC.Contracts;

/// <summary>
/// Reads or changes the light settings of one device. A change is put in the field of its kind;
/// the fields left null are not changed. An answer carries the whole configuration.
/// </summary>
public class LightConfigurationContract : Contract
{
    // Parameterless constructor for deserialization; the properties are then set one by one.
    private LightConfigurationContract() { }

    public LightConfigurationContract(string devicePid, CommandType command)
    {
        DevicePid = devicePid;
        Command = command;
    }

    public LightConfigurationContract(string devicePid, CommandType command, DeviceLightConfiguration configuration) : this(devicePid, command)
    {
        Configuration = configuration;
    }

    /// <summary>
    /// Sorts the change into ColorConfigurationChange, EffectConfigurationChange,
    /// SpeedConfigurationChange or IlluminationIntensityChange by its type.
    /// </summary>
    public LightConfigurationContract(string devicePid, CommandType command, IConfigurationChange change) : this(devicePid, command)
    {
        switch (change)
        {
            case LightColorConfigurationChange colorChange:
                ColorConfigurationChange = colorChange;
                break;
            case LightEffectConfigurationChange effectChange:
                EffectConfigurationChange = effectChange;
                break;
            case LightEffectSpeedConfigurationChange speedChange:
                SpeedConfigurationChange = speedChange;
                break;
            case IlluminationIntensity intensityChange:
                IlluminationIntensityChange = intensityChange;
                break;
        }
    }

    public string DevicePid { get; set; }

    public CommandType Command { get; set; }

    public DeviceLightConfiguration Configuration { get; set; }

    public LightColorConfigurationChange ColorConfigurationChange { get; set; }

    public LightEffectConfigurationChange EffectConfigurationChange { get; set; }

    public LightEffectSpeedConfigurationChange SpeedConfigurationChange { get; set; }

    public IlluminationIntensity IlluminationIntensityChange { get; set; }
}
