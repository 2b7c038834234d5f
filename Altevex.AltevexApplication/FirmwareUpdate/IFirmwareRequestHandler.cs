/*
 * Firmware update requests: check a list of device PIDs for available updates, then download a
 * chosen firmware that can be cancelled through a token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;

namespace Altevex.AltevexApplication.FirmwareUpdate
{
	public interface IFirmwareRequestHandler
	{
		Task RequestUpdateCheck(IEnumerable<string> devicePidList);
		/// <summary>
		/// Callback form of the download below; the result goes to operationResultCallback instead
		/// of the returned task.
		/// </summary>
		Task DownloadAvailableFirmwareUpdate(DownloadFirmwareRequest availableFirmware, Action<DeviceFirmwareDownloadResult> operationResultCallback, CancellationToken cancellationToken);
		Task<DeviceFirmwareDownloadResult> DownloadAvailableFirmwareUpdate(DownloadFirmwareRequest availableFirmware, CancellationToken cancellationToken);
	}
}
