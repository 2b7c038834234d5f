/*
 * Declares the lighting operations run against a device through a firmware communication object:
 * changing colors, effects, intensity and effect speed, and reading the current light
 * configuration. Each call takes device metadata, some as the bare metadata DTO and some wrapped
 * in its resource container.
 */
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.Abstractions
{
    public interface ILightingConfigurator
    {
        Task ChangeColorConfiguration(IFirmwareCommunication fwComm, LightColorConfigurationChange colorConfigurationChange, BackgroundServiceMetadataDto metadata);
        /// <summary>
        /// Unlike the other change methods, this one also takes the device PID as a separate
        /// string.
        /// </summary>
        Task ChangeEffectConfiguration(IFirmwareCommunication fwComm, string devicePid, LightEffectConfigurationChange effectConfigurationChange, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata);
        Task ChangeIlluminationIntensity(IFirmwareCommunication fwComm, IlluminationIntensity illuminationIntensityChange, BackgroundServiceMetadataDto metadata);
        Task ChangeSpeedConfiguration(IFirmwareCommunication fwComm, LightEffectSpeedConfigurationChange speedConfigurationChange, BackgroundServiceMetadataDto metadata);
        Task<DeviceLightConfiguration> GetConfiguration(IFirmwareCommunication fwComm, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata);
    }
}
