/*
 * Queues firmware update checks and downloads firmware files for devices. Update checks, whether
 * requested directly or triggered by a connected-devices notification, are wrapped in a
 * FirmwareUpdateCheckBackgroundRequest and written to a command channel. The check itself runs
 * wherever that channel is read, not here. Both download overloads validate the request and call
 * the private DownloadFirmware helper. Any exception is turned into a failed
 * DeviceFirmwareDownloadResult carrying the error message, delivered either through a callback or
 * as the return value.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.DeviceMetadata.DeviceUpdates;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.FirmwareUpdate
{
    /// <summary>
    /// Implementing the MediatR notification handler lets device detection feed straight into the
    /// update-check queue without a separate subscriber.
    /// </summary>
    public class FirmwareRequestHandler : IFirmwareRequestHandler, INotificationHandler<ConnectedDevicesDetectedNotification>
    {
        private readonly ICommandChannelWriter<FirmwareUpdateCheckBackgroundRequest> _channelWriter;
        private readonly IContentDeliveryClient _contentDeliveryClient;
        private readonly ILogger<FirmwareRequestHandler> _logger;

        /// <summary>
        /// Handles firmware update related requests
        /// </summary>
        /// <param name="channelWriter">used to queue firmware update check requests for background processing</param>
        /// <param name="contentDeliveryClient">used to handle the download of firmware update files</param>
        /// <param name="logger">used for book keeping </param>
        public FirmwareRequestHandler(ICommandChannelWriter<FirmwareUpdateCheckBackgroundRequest> channelWriter, IContentDeliveryClient contentDeliveryClient, ILogger<FirmwareRequestHandler> logger)
        {
            _channelWriter = channelWriter;
            _contentDeliveryClient = contentDeliveryClient;
            _logger = logger;
        }

        /// <summary>
        /// Requests to check for a firmware update for a list of devices
        /// </summary>
        /// <param name="devicePidList">the device identifiers to check</param>
        /// <returns>the Task</returns>
        public async Task RequestUpdateCheck(IEnumerable<string> devicePidList)
        {
            var command = new FirmwareUpdateCheckBackgroundRequest(devicePidList);
            // Returns once the request is queued; no cancellation token is passed to the write.
            await _channelWriter.WriteAsync(command);
        }

        /// <summary>
        /// Callback variant: errors are not thrown to the caller. The callback receives the result
        /// on both success and failure, and with a null callback a failure is only logged.
        /// </summary>
        public async Task DownloadAvailableFirmwareUpdate(DownloadFirmwareRequest availableFirmware, Action<DeviceFirmwareDownloadResult> operationResultCallback,CancellationToken cancellationToken)
        {
            try
            {
                // The null-conditional covers a null request. Uri.AbsoluteUri throws
                // InvalidOperationException for a relative URI, so a relative location also ends
                // in the catch block as a failed result.
                if (availableFirmware?.FirmwareUpdateLocation == null || string.IsNullOrWhiteSpace(availableFirmware?.FirmwareUpdateLocation.AbsoluteUri))
                {
                    throw new ArgumentNullException(
                        "Invalid (or missing) download request for firmware location");
                }

                var firmware = await DownloadFirmware(availableFirmware.DevicePid, availableFirmware.FirmwareUpdateLocation, cancellationToken);

                // The string returned by the content delivery client becomes the firmware value,
                // with success true and no error message.
                operationResultCallback?.Invoke(new DeviceFirmwareDownloadResult(availableFirmware.DevicePid, firmware, true, null));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error getting latest firmware version for device " + availableFirmware?.DevicePid);
                // For a null request the failed result carries a null device pid.
                operationResultCallback?.Invoke(new DeviceFirmwareDownloadResult(availableFirmware?.DevicePid, null, false, e.Message));
            }
        }

        /// <summary>
        /// Same validation and download as the callback overload, but the result is returned. Every
        /// exception, including cancellation, becomes a result with success false and the exception
        /// message.
        /// </summary>
        public async Task<DeviceFirmwareDownloadResult> DownloadAvailableFirmwareUpdate(DownloadFirmwareRequest downloadFirmwareRequest, CancellationToken cancellationToken)
        {
            try
            {
                if (downloadFirmwareRequest?.FirmwareUpdateLocation == null || string.IsNullOrWhiteSpace(downloadFirmwareRequest?.FirmwareUpdateLocation.AbsoluteUri))
                {
                    throw new ArgumentNullException(
                        "Invalid (or missing) download request for firmware location");
                }

                var firmware = await DownloadFirmware(downloadFirmwareRequest.DevicePid, downloadFirmwareRequest.FirmwareUpdateLocation, cancellationToken);

                return new DeviceFirmwareDownloadResult(downloadFirmwareRequest.DevicePid, firmware, true, null);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error getting latest firmware version for device " + downloadFirmwareRequest?.DevicePid);
                return new DeviceFirmwareDownloadResult(downloadFirmwareRequest?.DevicePid, null, false, e.Message);
            }
        }

        public async Task Handle(ConnectedDevicesDetectedNotification notification, CancellationToken cancellationToken)
        {
            // All detected devices go into one queued check request.
            await RequestUpdateCheck(notification.ConnectedDevices);
        }

        /// <summary>
        /// Throws ArgumentException on bad input; both public callers catch it and report it as a
        /// failed result.
        /// </summary>
        private async Task<string> DownloadFirmware(string devicePid, Uri firmwareUri,  CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(devicePid))
            {
                throw new ArgumentException("Device for firmware download.");
            }

            if (firmwareUri == null || string.IsNullOrWhiteSpace(firmwareUri.AbsoluteUri))
            {
                throw new ArgumentException("The firmware download URI is unknown for firmware download.");
            }

            if (firmwareUri.IsAbsoluteUri)
            {
                // Only absolute URIs reach the content delivery client, which performs the
                // download and supplies the returned string.
                return await _contentDeliveryClient.HandleDownloadRequest(firmwareUri,cancellationToken);
            }

            throw new ArgumentException( "URI 'The firmware download location " + firmwareUri.OriginalString + "' is not absolute .");
        }
    }
}
