/*
 * Asynchronous remote queries keyed by device PID strings: metadata for a batch of devices, and
 * the newest metadata version number as an int.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Services;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface ICmsHttpClient
	{
		Task<IEnumerable<DeviceResourceDto>> GetDeviceMetadata(IEnumerable<string> devicePidList);
		Task<int> GetLatestMetadataVersion(string devicePid);
		/// <summary>
		/// The device's current local firmware version is sent along, and the software update query
		/// likewise takes the current application version string.
		/// </summary>
		Task<FirmwareVersionDto> GetDeviceFirmwareVersion(string devicePid, int currentLocalVersion);
		Task<AvailableSoftwareUpdateDto> GetAltevexSoftwareUpdate(string currentVersion);
	}
}
