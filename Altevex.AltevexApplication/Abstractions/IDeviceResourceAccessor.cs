using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;

namespace Altevex.AltevexApplication.Abstractions
{
	/// <summary>
	/// Reads local device resources and installs downloaded resources for a device.
	/// </summary>
	public interface IDeviceResourceAccessor
	{
		[Obsolete("Method is obsolete and only used in tests. Use ReadDeviceResourceWithAssetsPath() instead.")]
		Task<IEnumerable<DeviceResourceDto>> ReadDeviceResources();
		
		/// <summary>
		/// Read the DeviceMetadata from the current configuration file and add the full AssetsDirectory 
		/// </summary>
		/// <returns>List of DeviceResources from the active local device resources </returns>
		Task<IEnumerable<DeviceMetadataResultContainer>> ReadDeviceResourceWithAssetsPath();

		/// <summary>
		/// Writes the metadata record of one device into the local resource store.
		/// </summary>
		Task WriteDeviceResource(DeviceResourceDto deviceResource);
		/// <summary>
		/// Installs resources from an archive on disk for the given device.
		/// </summary>
		void DeployNewDeviceResources(string sourceArchivePath, DeviceResourceDto device);
		/// <summary>
		/// Takes a driver archive for a PID and version and returns a string describing the
		/// deployed result.
		/// </summary>
		string DeployNewDeviceExternalDriver(string sourceArchivePath, string devicePid, int version);
		/// <summary>
		/// Installs a platform DLL from a path on disk for the given device.
		/// </summary>
		void DeployNewPlatformDll(string platformDllPath, DeviceResourceDto device);
	}
}
