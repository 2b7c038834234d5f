/*
 * Declares the two software update steps. The first downloads an available update described by a
 * command and can be cancelled through the token. The second applies an update from a source
 * archive path, tagged with a correlation id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.SoftwareUpdate.Commands;
using Altevex.AltevexApplication.SoftwareUpdate.Events;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using MediatR;

namespace Altevex.AltevexApplication.SoftwareUpdate;

public interface IAltevexSoftwareUpdateRequestHandler
{
    Task<AltevexSoftwareUpdateDownloadResult> DownloadAvailableUpdate(DownloadAltevexSoftwareUpdateCommand command,
        CancellationToken cancellationToken);

    Task PerformSoftwareUpdate(string sourceArchivePath, Guid correlationId);
}
