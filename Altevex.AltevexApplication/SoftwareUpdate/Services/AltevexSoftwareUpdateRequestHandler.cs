using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates;
using Altevex.AltevexApplication.ExecuteProcess;
using Altevex.AltevexApplication.ExecuteProcess.Commands;
using Altevex.AltevexApplication.SoftwareUpdate.Commands;
using Altevex.AltevexApplication.SoftwareUpdate.Events;

namespace Altevex.AltevexApplication.SoftwareUpdate.Services;

/// <summary>
/// Downloads an application release through the content delivery client and installs it by
/// running the installer in the downloaded archive as an external process; the outcome arrives
/// later as a ProcessStatusNotification carrying the caller's correlation id.
/// </summary>
public class AltevexSoftwareUpdateRequestHandler : IAltevexSoftwareUpdateRequestHandler
{
    private readonly IContentDeliveryClient _contentDeliveryClient;
    private readonly IExecuteProcessHandler _executeProcessHandler;
    private readonly ILogger<AltevexSoftwareUpdateRequestHandler> _logger;

    public AltevexSoftwareUpdateRequestHandler(IContentDeliveryClient contentDeliveryClient,
        IExecuteProcessHandler executeProcessHandler, ILogger<AltevexSoftwareUpdateRequestHandler> logger)
    {
        _contentDeliveryClient = contentDeliveryClient;
        _executeProcessHandler = executeProcessHandler;
        _logger = logger;
    }

    /// <summary>
    /// Never throws: a missing or relative location and any download error give a failed result
    /// without a location.
    /// </summary>
    public async Task<AltevexSoftwareUpdateDownloadResult> DownloadAvailableUpdate(DownloadAltevexSoftwareUpdateCommand command,
        CancellationToken cancellationToken)
    {
        try
        {
            if (command?.Location == null || !command.Location.IsAbsoluteUri)
            {
                throw new ArgumentException("Invalid download command or unknown software update location.");
            }

            var filePath = await _contentDeliveryClient.HandleDownloadRequest(command.Location, cancellationToken);

            return new AltevexSoftwareUpdateDownloadResult(true, filePath);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error downloading software update {command?.Version} from {command?.Location}");

            return new AltevexSoftwareUpdateDownloadResult(false, null);
        }
    }

    /// <summary>
    /// Unpacks the archive into a folder of its own per correlation id (a retry overwrites it) and
    /// queues its installer (an .msi, else an .exe). Throws when the archive holds no installer.
    /// </summary>
    public async Task PerformSoftwareUpdate(string sourceArchivePath, Guid correlationId)
    {
        var destinationPath = Path.Combine(Path.GetTempPath(), "Altevex", "SoftwareUpdate", correlationId.ToString());
        ZipFile.ExtractToDirectory(sourceArchivePath, destinationPath, true);

        var installerPath = Directory.GetFiles(destinationPath, "*.msi").Concat(Directory.GetFiles(destinationPath, "*.exe"))
            .FirstOrDefault() ?? throw new FileNotFoundException("The software update archive holds no installer.", sourceArchivePath);

        _logger.LogInformation($"Starting software update installer '{installerPath}'");

        await _executeProcessHandler.RequestExecuteProcesses(new[]
        {
            new ProcessExecutionRequest(installerPath, correlationId)
        });
    }
}
