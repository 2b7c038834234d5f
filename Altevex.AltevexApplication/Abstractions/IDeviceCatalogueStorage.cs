/*
 * Read-only access to stored static device information, either for every known device or for one
 * device looked up by its PID string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IDeviceCatalogueStorage
	{
		Task<IEnumerable<StaticDeviceInformation>> GetKnownDevicesMetadata();
		Task<StaticDeviceInformation> GetMetadataForDevice(string devicePid);
	}
}
