namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// One change to a device's light settings: colours, effect, effect speed or illumination
    /// intensity. LightConfigurationContract sorts it into the matching field.
    /// </summary>
    public interface IConfigurationChange
    {
    }
}
