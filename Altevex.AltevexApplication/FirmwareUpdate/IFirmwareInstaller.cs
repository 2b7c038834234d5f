/*
 * Starts firmware updates for a batch of physical devices in one asynchronous call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;

namespace Altevex.AltevexApplication.FirmwareUpdate
{
	public interface IFirmwareInstaller
	{
		Task StartFirmwareUpdate(IEnumerable<PhysicalDeviceFirmwareUpdate> physicalDeviceFirmwareUpdates);
	}
}
