/*
 * Stores and reads light configurations and legacy key assignment configurations per device PID.
 * It is marked obsolete, yet ServiceCompositionRoot still registers it, so any code that uses it
 * compiles with an obsolete warning.
 */
using System.Threading.Tasks;
using Altevex.SharedCore.Entities.DeviceProfiles.KeyAssignment;

namespace Altevex.BackgroundProcess.Abstractions
{
    [System.Obsolete("Configuration cache replaced by Device Profiles")]
    public interface ILocalDeviceConfigurationCache
    {
        Task<SharedCore.Entities.LightingConfiguration.DeviceLightConfiguration> GetCachedLightConfiguration(string pid);
        Task StoreLightConfigurationInCache(string pid, SharedCore.Entities.LightingConfiguration.DeviceLightConfiguration lightConfiguration);

        Task<LegacyKeyAssignmentConfiguration> GetCachedKeyAssignmentConfiguration(string pid);
        Task StoreKeyAssignmentConfigurationInCache(string pid, LegacyKeyAssignmentConfiguration keyAssignmentConfiguration);
    }
}
