using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.LightConfiguration.Abstractions
{
    /// <summary>
    /// Lighting changes from the clients: each change goes to the device and is then kept in the
    /// device's active profile.
    /// </summary>
    public interface ILightingConfigurationChangeHandler
    {
        Task<DeviceLightConfiguration> GetConfiguration(IFirmwareCommunication fwComm, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata);

        Task ChangeColorConfiguration(IFirmwareCommunication fwComm, LightColorConfigurationChange colorConfigurationChange, BackgroundServiceMetadataDto metadata);

        Task ChangeEffectConfiguration(IFirmwareCommunication fwComm, string devicePid, LightEffectConfigurationChange effectConfigurationChange, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata);

        Task ChangeIlluminationIntensity(IFirmwareCommunication fwComm, IlluminationIntensity illuminationIntensityChange, BackgroundServiceMetadataDto metadata);

        Task ChangeSpeedConfiguration(IFirmwareCommunication fwComm, LightEffectSpeedConfigurationChange speedConfigurationChange, BackgroundServiceMetadataDto metadata);
    }
}
