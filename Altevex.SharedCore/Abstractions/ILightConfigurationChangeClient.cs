using Altevex.SharedCore.Entities.LightingConfiguration;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Modified individual settings of lights <see cref="DeviceLightConfiguration"/>
    /// </summary>
    public interface ILightConfigurationChangeClient
    {
        /// <summary>
        /// Get returns the whole light configuration, while Set applies a single change.
        /// </summary>
        Task<DeviceLightConfiguration> Get(string pid);
        Task<bool> Set(string pid, IConfigurationChange change);
    }
}
