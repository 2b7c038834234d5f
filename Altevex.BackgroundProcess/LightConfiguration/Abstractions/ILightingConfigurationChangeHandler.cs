namespace Altevex.BackgroundProcess.LightConfiguration.Abstractions
{
    /// <summary>
    /// Lighting changes from the clients: each change goes to the device and is then kept in the
    /// device's active profile. Same members as ILightingConfigurator.
    /// </summary>
    public interface ILightingConfigurationChangeHandler : ILightingConfigurator
    {
    }
}
