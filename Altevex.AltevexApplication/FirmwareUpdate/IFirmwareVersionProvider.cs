/*
 * Firmware version lookups per PID string: the device's current version as an int, and the latest
 * available firmware given that current version.
 */
using System.Threading.Tasks;
using Altevex.AltevexApplication.FirmwareUpdate.Models;

namespace Altevex.AltevexApplication.FirmwareUpdate
{
	public interface IFirmwareVersionProvider
	{
		Task<AvailableDeviceFirmware> GetLatestAvailableFirmwareVersionForDevice(string devicePid, int currentVersion);
		Task<int> ReadCurrentDeviceFirmwareVersion(string devicePid);
	}
}
