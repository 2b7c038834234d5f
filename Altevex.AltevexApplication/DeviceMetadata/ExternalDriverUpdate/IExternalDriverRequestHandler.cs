/*
 * External driver updates: download the update for a command, then perform the update from a
 * source archive path, tagged with a correlation Guid.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Commands;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Events;

namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate
{
	public interface IExternalDriverRequestHandler
	{
		/// <summary>
		/// Callback form of the download below; the result goes to operationResultCallback instead
		/// of the returned task.
		/// </summary>
		Task DownloadAvailableUpdate(DownloadDeviceExternalDriverCommand command, Action<ResourceExternalDriverDownloadResult> operationResultCallback, CancellationToken cancellationToken);
		Task<ResourceExternalDriverDownloadResult> DownloadAvailableUpdate(DownloadDeviceExternalDriverCommand command, CancellationToken cancellationToken);
		Task PerformDriverUpdate(string sourceArchivePath, Guid correlationId);
	}
}
