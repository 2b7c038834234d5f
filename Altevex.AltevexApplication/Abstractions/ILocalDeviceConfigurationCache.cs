/*
 * Per-PID cache of light configurations; reads yield a nullable result, so a PID with nothing
 * cached can come back null.
 */
using System.Threading.Tasks;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface ILocalDeviceConfigurationCache
	{
		Task<DeviceLightConfiguration?> GetCachedLightConfiguration(string pid);
		Task StoreLightConfigurationInCache(string pid, DeviceLightConfiguration lightConfiguration);
	}
}
