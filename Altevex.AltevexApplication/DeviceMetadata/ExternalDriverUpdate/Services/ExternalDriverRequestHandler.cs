/*
 * Downloads external driver packages for devices and prepares them for installation. A download
 * command is validated and handed to the content delivery client. Its result becomes a
 * ResourceExternalDriverDownloadResult, delivered either through a callback or as a return value.
 * Installation is a separate step: PerformDriverUpdate unzips a downloaded archive into the temp
 * folder, picks an executable from it and asks the process execution handler to run it under a
 * correlation id. No instance state changes after construction.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Commands;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Events;
using Altevex.AltevexApplication.ExecuteProcess;
using Altevex.AltevexApplication.ExecuteProcess.Commands;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Services
{
    /// <summary>
    /// Reacts on process command requests and downloads the requested external driver.
    /// </summary>
    public class ExternalDriverRequestHandler : IExternalDriverRequestHandler
    {
        /// <summary>
        /// Performs the actual transfer; the string it returns becomes the Location of a successful
        /// result.
        /// </summary>
        private readonly IContentDeliveryClient _contentDeliveryClient;
        private readonly ILogger<ExternalDriverRequestHandler> _logger;
        private readonly IExecuteProcessHandler _executeProcessHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalDriverRequestHandler"/> class.
        /// </summary>
        /// <param name="contentDeliveryClient">The content delivery client.</param>
        /// <param name="executeProcessHandler">The execute process handler.</param>
        /// <param name="logger">The logger.</param>
        public ExternalDriverRequestHandler(IContentDeliveryClient contentDeliveryClient, IExecuteProcessHandler executeProcessHandler, ILogger<ExternalDriverRequestHandler> logger)
        {
            _contentDeliveryClient = contentDeliveryClient;
            _executeProcessHandler = executeProcessHandler;
            _logger = logger;
        }

        /// <summary>
        /// Download an available update.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="operationResultCallback">The operation result callback.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task DownloadAvailableUpdate(DownloadDeviceExternalDriverCommand command,
            Action<ResourceExternalDriverDownloadResult> operationResultCallback,
            CancellationToken cancellationToken)
        {
            // Every failure, including invalid input, download errors and cancellation, is caught
            // below and reported as an unsuccessful result instead of reaching the caller.
            try
            {
                // A null command and a command without a location are rejected the same way.
                if (command?.Location == null)
                {
                    throw new ArgumentNullException("Invalid download command or unknown driver location");
                }

                string filePath = await DownloadExternalDriver(command.DevicePid, command.Location, cancellationToken);
                // Without a callback, a success is silently dropped and a failure is only logged.
                if (operationResultCallback != null)
                {
                    ResourceExternalDriverDownloadResult notification = new ResourceExternalDriverDownloadResult(command.DevicePid, filePath, true);
                    operationResultCallback.Invoke(notification);
                }
            }
            catch (Exception ex)
            {
                // The command may be null at this point, hence the null-conditional access in both
                // the log and the result.
                _logger.LogError(ex, $"Error getting latest external driver version for device {command?.DevicePid}");
                if (operationResultCallback != null)
                {
                    ResourceExternalDriverDownloadResult notification = new ResourceExternalDriverDownloadResult(command?.DevicePid, null, false, message: ex.Message);
                    operationResultCallback.Invoke(notification);
                }
            }
        }

        /// <summary>
        /// Download an available update.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The download result.</returns>
        public async Task<ResourceExternalDriverDownloadResult> DownloadAvailableUpdate(DownloadDeviceExternalDriverCommand command,
            CancellationToken cancellationToken)
        {
            // Same flow as the callback overload, but the result is returned, so download
            // exceptions show up as a failed result rather than a faulted task.
            try
            {
                if (command?.Location == null)
                {
                    throw new ArgumentNullException("Invalid download command or unknown driver location");
                }

                string filePath = await DownloadExternalDriver(command.DevicePid, command.Location, cancellationToken);
                return new ResourceExternalDriverDownloadResult(command.DevicePid, filePath, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error getting latest external driver version for device {command?.DevicePid}");
                return new ResourceExternalDriverDownloadResult(command?.DevicePid, null, false, message: ex.Message);
            }
        }

        private async Task<string> DownloadExternalDriver(string productId, Uri driverUri, CancellationToken cancellationToken)
        {
            // The pid check matters for the public overloads, since they check only the location
            // before calling this.
            if (string.IsNullOrWhiteSpace(productId) || driverUri == null)
            {
                throw new ArgumentException($"Device, version or driver URI unknown for external driver download.");
            }

            // Only absolute URIs are downloaded. A relative one such as "drivers/pkg.zip" throws
            // here and becomes a failed result in the public overloads.
            if (driverUri.IsAbsoluteUri)
            {
                return await _contentDeliveryClient.HandleDownloadRequest(driverUri, cancellationToken);
            }
            else
            {
                throw new ArgumentException($"URI '{driverUri.OriginalString}' is not absolute.");
            }
        }

        /// <summary>
        /// Unzips the external driver.
        /// </summary>
        /// <param name="sourceAcrhivePath">The source acrhive path.</param>
        public static string UnzipExternalDriver(string sourceAcrhivePath)
        {
            // The folder name is the file name up to its first dot, so "driver.v2.zip" extracts
            // into a folder named "driver" under the temp path.
            string installerName = Path.GetFileName(sourceAcrhivePath).Split(".")[0];
            string destinationPath = Path.Combine(Path.GetTempPath(), installerName);
            // Overwriting is enabled, so an archive whose name starts the same way as an earlier
            // one reuses that folder. Files with matching paths are replaced, and files that are
            // not in the new archive remain.
            ZipFile.ExtractToDirectory(sourceAcrhivePath, destinationPath, true);

            return destinationPath;
        }

        /// <summary>
        /// Retrieves the expected name of the executeable, which is needed for installation.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <returns>System.String.</returns>
        public string RetrieveExecutableInDirectory(string sourcePath)
        {
            // Searches only the top level of the folder and returns null when no executable is
            // there. When there are several, the first one returned is used, and
            // Directory.GetFiles does not guarantee an order.
            string[] exeFiles = Directory.GetFiles(sourcePath, "*.exe");

            return exeFiles.Length > 0 ? exeFiles[0] : null;
        }

        /// <summary>
        /// Unzipping and the executable search run synchronously on the calling thread before the
        /// first await. A missing executable is not checked here, so a null path is passed on in
        /// the request.
        /// </summary>
        public async Task PerformDriverUpdate(string sourceArchivePath, Guid processCorrelationId)
        {
            string destinationExecPath = UnzipExternalDriver(sourceArchivePath);
            string executeablePath = RetrieveExecutableInDirectory(destinationExecPath);

            await _executeProcessHandler.RequestExecuteProcesses(new[]
            {
                new ProcessExecutionRequest(executeablePath, processCorrelationId)
            });
        }
    }
}
