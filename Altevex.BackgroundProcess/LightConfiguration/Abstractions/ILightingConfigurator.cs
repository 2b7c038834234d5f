/*
 * Each method takes the firmware channel for a device plus service metadata, and either reads the
 * device's light configuration or applies one kind of change: color, effect, intensity or speed.
 * Reads and effect changes take the metadata wrapped in a GenericResourceResultContainer. Color,
 * intensity and speed changes take the bare BackgroundServiceMetadataDto.
 */
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.LightConfiguration.Abstractions
{
    public interface ILightingConfigurator
    {
        Task<DeviceLightConfiguration> GetConfiguration(IFirmwareCommunication fwComm, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata);

        Task ChangeColorConfiguration(IFirmwareCommunication fwComm, LightColorConfigurationChange colorConfigurationChange, BackgroundServiceMetadataDto metadata);

        /// <summary>
        /// Effect changes are the only ones that also take the device PID.
        /// </summary>
        Task ChangeEffectConfiguration(IFirmwareCommunication fwComm, string devicePid, LightEffectConfigurationChange effectConfigurationChange, GenericResourceResultContainer<BackgroundServiceMetadataDto> metadata);

        Task ChangeIlluminationIntensity(IFirmwareCommunication fwComm, IlluminationIntensity illuminationIntensityChange, BackgroundServiceMetadataDto metadata);

        Task ChangeSpeedConfiguration(IFirmwareCommunication fwComm, LightEffectSpeedConfigurationChange speedConfigurationChange, BackgroundServiceMetadataDto metadata);
    }
}
