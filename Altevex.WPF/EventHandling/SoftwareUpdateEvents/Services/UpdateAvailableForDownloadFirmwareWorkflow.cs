/*
 * Drives one firmware update through a series of overview pages. StartWorkflow shows an
 * update-required page whose button calls DownloadAndInstall, which waits for the needed PIDs to
 * be connected, downloads the archive and hands off to StartInstallation. StartInstallation
 * extracts the archive to a fixed temp folder, builds one firmware update per target PID and runs
 * the installer, while ShowProgress maps installer callbacks onto two shared icon models. Failures
 * go to ShowErrorPage, whose retry reruns DownloadAndInstall and whose cancel calls EndWorkflow;
 * the finish page also ends in EndWorkflow, which unsubscribes and signals completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.Controls.Molecules;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.AltevexApplication.ExecuteProcess.Models;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.WPF.Abstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Commands;
using Prism.Events;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services
{
    public class UpdateAvailableForDownloadFirmwareWorkflow : AwaitableWorkflow
    {
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IFirmwareRequestHandler _firmwareRequestHandler;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Source of every PID, display name, download location and metadata the workflow uses;
        /// comparing its DevicePid with the metadata PIDs decides whether each method takes the
        /// bootloader branch or the normal branch.
        /// </summary>
        private readonly FirmwareUpdateAvailableInfo _availableFirmware;
        private readonly IVendorSupportedPidProvider _vendorSupportedPidProvider;
        private readonly IDeviceStateCollection _deviceStateCollections;
        private readonly IFirmwareInstaller _firmwareInstaller;
        private readonly ILogger<AwaitableWorkflow> _logger;
        /// <summary>
        /// Icon chosen by device family in the constructor; the same instance goes into every icon
        /// list and onto the finish page, so assigning its State changes every page that shows it.
        /// </summary>
        private readonly UpdateStatusIconModel _updateIconProduct;
        /// <summary>
        /// Second icon, independent of device family, used for the associated PID and its
        /// bootloader PID; like the product icon it is one shared instance whose State SetIconState
        /// and DownloadAndInstall assign.
        /// </summary>
        private readonly UpdateStatusIconModel _updateIconAssociatedProduct = UpdateStatusIconModel.CreateStatusIconModel(59722, "DONGLE");
        /// <summary>
        /// Written by DownloadAndInstall after each download and read by StartInstallation; a retry
        /// overwrites the previous result.
        /// </summary>
        private DeviceFirmwareDownloadResult? _downloadResult;
        /// <summary>
        /// Fixed at construction: true when DevicePid equals BootloaderProductId or
        /// AssociatedBootloaderProductId. It makes the cable check return early and limits icons
        /// and installation to that single PID.
        /// </summary>
        private readonly bool _isBootloaderDeviceUpdate;

        public UpdateAvailableForDownloadFirmwareWorkflow(INavigationCoordinator navigationCoordinator,
            IFirmwareRequestHandler firmwareRequestHandler,
            IEventAggregator eventAggregator,
            FirmwareUpdateAvailableInfo availableFirmware,
            IVendorSupportedPidProvider vendorSupportedPidProvider,
            IDeviceStateCollection deviceStateCollections,
            IFirmwareInstaller firmwareInstaller,
            ILogger<AwaitableWorkflow> logger)
        {
            _navigationCoordinator = navigationCoordinator;
            _firmwareRequestHandler = firmwareRequestHandler;
            _eventAggregator = eventAggregator;
            _availableFirmware = availableFirmware;
            _vendorSupportedPidProvider = vendorSupportedPidProvider;
            _deviceStateCollections = deviceStateCollections;
            _firmwareInstaller = firmwareInstaller;
            _logger = logger;
            // Must run after _availableFirmware is assigned, because the icon is picked from its
            // DeviceFamily; an unhandled family throws here, so construction fails.
            _updateIconProduct = GetDeviceIconByFamily();
            _isBootloaderDeviceUpdate = _availableFirmware.DevicePid == _availableFirmware.DeviceMetadata.DeviceIdentifier.BootloaderProductId ||
                                        _availableFirmware.DevicePid == _availableFirmware.DeviceMetadata.DeviceIdentifier.AssociatedBootloaderProductId;
        }

        /// <inheritdoc />
        public override void StartWorkflow()
        {
            _logger.LogInformation("Starting workflow for " + _availableFirmware.DevicePid);
            
            // The button's command starts DownloadAndInstall without awaiting it; every later page
            // is driven from there.
            var step = UpdateOverviewUpdateRequiredStepModel.CreateUpdateRequiredPageForDeviceWithMultipleIcons(_availableFirmware.DisplayName, GetIconList(), new DelegateCommand(() => DownloadAndInstall()));
            var deviceUpdateOverviewSteps = new List<UpdateOverviewStepModel>
            {
                step
            };
            var updateOverviewDownloadAndInstall = new UpdateOverviewPageModel(deviceUpdateOverviewSteps);
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewDownloadAndInstall);
            // The matching Unsubscribe is in EndWorkflow.
            _eventAggregator.GetEvent<ProcessStatusEvent>().Subscribe(OnProcessStatusEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Builds icon lists from the two shared icon instances. In bootloader mode only the icon
        /// matching DevicePid is returned, e.g. DevicePid equal to AssociatedBootloaderProductId
        /// gives just the associated icon. Otherwise each icon is added when its normal PID is
        /// non-empty, so a device with both ProductId and AssociatedProductId set gives product
        /// then associated, and one with neither gives an empty list.
        /// </summary>
        private List<UpdateStatusIconModel> GetIconList()
        {
            var updateStatusIconModels = new List<UpdateStatusIconModel>();
            var metadata = _availableFirmware.DeviceMetadata;
            if (_isBootloaderDeviceUpdate)
            {
                if(_availableFirmware.DevicePid == metadata.DeviceIdentifier.AssociatedBootloaderProductId)
                    updateStatusIconModels.Add(_updateIconAssociatedProduct);
                else if (_availableFirmware.DevicePid == metadata.DeviceIdentifier.BootloaderProductId)
                    updateStatusIconModels.Add(_updateIconProduct);
                return updateStatusIconModels;
            }
            if (!string.IsNullOrEmpty(metadata.DeviceIdentifier.ProductId))
                updateStatusIconModels.Add(_updateIconProduct);
            if (!string.IsNullOrEmpty(metadata.DeviceIdentifier.AssociatedProductId))
                updateStatusIconModels.Add(_updateIconAssociatedProduct);
            return updateStatusIconModels;
        }
        
        private void OnProcessStatusEvent(ProcessStatus processStatus)
        {
            throw new NotImplementedException("Process status event handling is not implemented in the firmware update workflow.");
        }

        /// <summary>
        /// Full download path, reentered from the error page's retry button. The page with
        /// preparing, installing and reset steps is shown first, then the cable check may show a
        /// connect page and wait, then the download runs and its result is stored in
        /// _downloadResult before StartInstallation reads it. StartInstallation is not awaited, so
        /// failures after the handoff are reported only through its own error pages.
        /// </summary>
        private async void DownloadAndInstall()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
            UpdateOverviewInstallStepModel.CreateFirmwareStartInstallStepWithMainDeviceIcon(_updateIconProduct);
            var installingDeviceStep =
                UpdateOverviewInstallStepModel.CreateFirmwareInstallingStepWithMultipleIcons(GetIconList());
            UpdateOverviewActionNeededStepModel resetStep;
           
            // Battery devices get the replug-dongle step, others the replug-device step that also
            // takes the device family; either way it is the third step and its button opens the
            // finish page.
            if (_availableFirmware.DeviceMetadata.IsBatteryDevice)
                 resetStep = UpdateOverviewActionNeededStepModel.ReplugYourDongleAction(_availableFirmware.DeviceMetadata.DisplayName.FullName);
            else
                resetStep = UpdateOverviewActionNeededStepModel.ReplugYourDeviceAction(_availableFirmware.DeviceMetadata.DisplayName.FullName, _availableFirmware.DeviceMetadata.DeviceFamily);
            
            var preparingInstallStep = UpdateOverviewPreparingStepModel.CreatePreparingStep(GetIconList());
            var deviceUpdateOverviewSteps = new List<UpdateOverviewStepModel>
            {
                preparingInstallStep,
                installingDeviceStep,
                resetStep,
            };
            var updateOverviewDownloadAndInstall = new UpdateOverviewPageModel(deviceUpdateOverviewSteps);
            // This button is the normal route to the finish page; StartInstallation also executes
            // it itself after a headset bootloader update.
            resetStep.ActionButtons = new List<UpdateActionButtonModel>
            {
                new UpdateActionButtonModel
                {
                    ActionCommand = new DelegateCommand(async () =>
                    {
                        await ShowFinishPage();
                    }),
                    Label = "Reconnect and confirm",
                    Type = AltevexButtonType.Primary
                }
            };
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewDownloadAndInstall);

            // May wait with no time limit until the needed PIDs are visible; returns at once for
            // bootloader updates.
            await CheckIfCableIsConnected(updateOverviewDownloadAndInstall);

            //set not ready progress icon
            _updateIconProduct.State = UpdateStatusIconState.Ready;
            _updateIconAssociatedProduct.State = UpdateStatusIconState.Ready;
            
            var downloadRequest = new DownloadFirmwareRequest(_availableFirmware.Location, _availableFirmware.DevicePid);
            _logger.LogInformation($"Downloading firmware for {_availableFirmware.DevicePid} from {_availableFirmware.Location}");
            // CancellationToken.None means the download cannot be cancelled from this workflow.
            _downloadResult = await _firmwareRequestHandler.DownloadAvailableFirmwareUpdate(downloadRequest, System.Threading.CancellationToken.None);

            //let the circularProgressbar complete
            await Task.Delay(1000);
            
            // On failure the download's own ErrorMessage is shown. On success the device PID must
            // still appear in the supported PIDs, otherwise the user is told to reconnect and
            // restart instead of installing.
            if (_downloadResult.Success)
            {
                var allSupportedPids = await _vendorSupportedPidProvider.GetSupportedPids();
                if (!allSupportedPids.Any(pid => pid.Equals(_availableFirmware.DevicePid)))
                {
                    ShowErrorPage("Please connect the device and restart ALTEVEX");
                    return;
                }
                _updateIconProduct.State = UpdateStatusIconState.Downloaded;
                _updateIconAssociatedProduct.State = UpdateStatusIconState.Downloaded;
                // Icons are marked Downloaded first, so the installing step starts from that
                // state.
                StartInstallation(updateOverviewDownloadAndInstall);
            }
            else
            {
                ShowErrorPage(_downloadResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns at once for bootloader updates. Otherwise it passes when
        /// AllNormalPidsAreConnected is true, or when the main BootloaderProductId is in the
        /// supported list. Failing both, it shows a connect-all-devices page and polls every 200 ms
        /// until all normal PIDs are present, then leaves the overlay.
        /// </summary>
        private async Task CheckIfCableIsConnected(UpdateOverviewPageModel updateOverviewDownloadAndInstall)
        {
            if (_isBootloaderDeviceUpdate)//if we are in bootloadermode, we dont need to check for any connections.
            {
                if(_availableFirmware.DevicePid == _availableFirmware.DeviceMetadata.DeviceIdentifier.BootloaderProductId ||
                    _availableFirmware.DevicePid == _availableFirmware.DeviceMetadata.DeviceIdentifier.AssociatedBootloaderProductId)
                    return;
            }
            
            var isConnected = await AllNormalPidsAreConnected();
            
            /*
             * Small hack:
             * You cant connect a bootloader by cable, so if we are updating we assume we dont need cable
             * we might want to change the firmware updater to also accept normal PIDs for receiving firmware in bootloader mode.
             */
            if (!isConnected)
            {
                var bootLoaderPid = _availableFirmware.DeviceMetadata.DeviceIdentifier.BootloaderProductId;
                // Uses GetSupportedPids, not the forced readout that AllNormalPidsAreConnected
                // uses.
                var supportedPids = await _vendorSupportedPidProvider.GetSupportedPids();
                if (supportedPids.Contains(bootLoaderPid))
                    isConnected = true;
            }
            
            if (!isConnected)
            {
                var connectCableStep = UpdateOverviewActionNeededStepModel.ConnectAllDevicesAction(GetIconList(), new DelegateCommand(() =>
                {
                    DownloadAndInstall();
                }));
                var deviceUpdateOverviewSteps = new List<UpdateOverviewStepModel>
                {
                    connectCableStep,
                };
                var updateOverviewStep = new UpdateOverviewPageModel(deviceUpdateOverviewSteps);
                // With the step's buttons cleared, leaving this page depends on the polling loop
                // below.
                connectCableStep.ActionButtons = null;
                _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewStep);
                _logger.LogInformation("Waiting for headset to be connected by cable...");
                while (!await AllNormalPidsAreConnected())
                {
                    await Task.Delay(200);
                }
                _logger.LogInformation("Headset connected");
                _navigationCoordinator.NavigateAwayFromOverlay();
            }
        }

        /// <summary>
        /// Two guarded phases: preparation errors (extraction, communication lookup, directory
        /// mapping) and installer errors each show the error page and stop. In bootloader mode the
        /// only target is DevicePid; otherwise it is ProductId, plus AssociatedProductId for
        /// battery devices. A battery device therefore yields two updates that share one
        /// firmwareCommunication, each with its own subfolder.
        /// </summary>
        private async void StartInstallation(UpdateOverviewPageModel updateOverviewDownloadAndInstall)
        {
            if (_downloadResult == null)
            {
                ShowErrorPage("Something went wrong while downloading the firmware");
                return;
            }
            
            var physicalDeviceFirmwareUpdates = new List<PhysicalDeviceFirmwareUpdate>();
            var isHeadsetBootloaderUpdate = false;
            
            try
            {
                _logger.LogInformation("Preparing firmware update for device " + _availableFirmware.DevicePid);
                
                var firmwareDirectoryBase = GetFirmwareFiles(_downloadResult.Location);
                var metadata = _availableFirmware.DeviceMetadata;
                var firmwareCommunication = await _deviceStateCollections.GetFirmwareCommunicationForPid(_availableFirmware.DevicePid);
                var pidsToInstallFirmwareOn = new List<string>();
                if (_isBootloaderDeviceUpdate)
                {
                    pidsToInstallFirmwareOn.Add(_availableFirmware.DevicePid);
                    // Only the main bootloader PID sets this; an associated bootloader update
                    // stops on the reset step and waits for the user to press its button.
                    isHeadsetBootloaderUpdate = _availableFirmware.DevicePid == metadata.DeviceIdentifier.BootloaderProductId;
                }
                else
                {
                    pidsToInstallFirmwareOn.Add(metadata.DeviceIdentifier.ProductId);
                    if (metadata.IsBatteryDevice)
                        pidsToInstallFirmwareOn.Add(metadata.DeviceIdentifier.AssociatedProductId);
                }
                
                foreach (var pid in pidsToInstallFirmwareOn)
                {
                    var firmwareDirectory = GetFirmwareDirectory(firmwareDirectoryBase, metadata, pid);
                    physicalDeviceFirmwareUpdates.Add(new PhysicalDeviceFirmwareUpdate(pid, ShowProgress, firmwareDirectory, firmwareCommunication));
                }
            }
            catch (Exception e)
            {
                ShowErrorPage(e.Message);
                return;
            }

            try
            {
                // Steps are preparing, installing, reset: this moves to installing before the
                // installer runs, and the call after the try moves to reset once the installer
                // returns without throwing.
                updateOverviewDownloadAndInstall.NextStep();
                _logger.LogInformation("Starting firmware update for " + _availableFirmware.DevicePid);
                await _firmwareInstaller.StartFirmwareUpdate(physicalDeviceFirmwareUpdates);
            }
            catch (Exception e)
            {
                ShowErrorPage(e.Message);
                return;
            }
            updateOverviewDownloadAndInstall.NextStep();
            if (isHeadsetBootloaderUpdate)//feels totally wrong, but we use it to skip the next page (Reconnect and confirm) when the command queue says it's done.
                updateOverviewDownloadAndInstall.UpdateOverviewStepModels[updateOverviewDownloadAndInstall.CurrentStep].ActionButtons.First().ActionCommand.Execute();
        }

        /// <summary>
        /// Maps a PID to its subfolder of the extracted archive: AssociatedProductId or
        /// AssociatedBootloaderProductId go to "dongle", and every other PID goes to
        /// "attachedDevice", e.g. ProductId gives the base path joined with "attachedDevice".
        /// </summary>
        private static string GetFirmwareDirectory(string firmwareDirectory, StaticDeviceInformation metadata, string pid)
        {
            if (pid == metadata.DeviceIdentifier.AssociatedProductId || pid == metadata.DeviceIdentifier.AssociatedBootloaderProductId)
                return Path.Join(firmwareDirectory, "dongle");
            
            return Path.Join(firmwareDirectory, "attachedDevice");
        }

        /// <summary>
        /// Installer callback, per PID. Checks run in order, so state WriteFirmware always gives
        /// Updating even with a Success result; failing that, a Success result gives Updated, then
        /// state VerifyFirmware gives Verifying. Any other combination logs and shows the error
        /// page. Example: state VerifyFirmware with result Success gives Updated.
        /// </summary>
        private void ShowProgress(int pid, FirmwareUpdateState firmwareUpdateState, FirmwareUpdateResult firmwareUpdateResult, int progress)
        {
            // Converts the integer PID into the string form that SetIconState compares with the
            // metadata PIDs.
            var pidString = PidConverter.PidIntToString(pid, true);
            
            if (firmwareUpdateState == FirmwareUpdateState.WriteFirmware)
            {
                SetIconState(pidString, UpdateStatusIconState.Updating);
            }
            else if (firmwareUpdateResult == FirmwareUpdateResult.Success)
            {
                SetIconState(pidString, UpdateStatusIconState.Updated);
            }
            else if (firmwareUpdateState == FirmwareUpdateState.VerifyFirmware)
            {
                SetIconState(pidString, UpdateStatusIconState.Verifying);
            }
            else
            {
                _logger.LogError($"Unexpected message while updating firmware. State: '{firmwareUpdateState}', Result: '{firmwareUpdateResult}'");
                ShowErrorPage("Something went wrong, please try again");
            }
        }
        
        /// <summary>
        /// Leaves the overlay first, then shows a single error step: cancel ends the workflow, and
        /// retry reruns DownloadAndInstall from the cable check through a fresh download.
        /// </summary>
        private void ShowErrorPage(string errorMessage)
        {
            var onCancel = new DelegateCommand(() =>
            {
                EndWorkflow();
            });
            var errorPage = CreateErrorPageModel(errorMessage, onCancel, new DelegateCommand(() =>
            {
                DownloadAndInstall();
            }));
            
            _navigationCoordinator.NavigateAwayFromOverlay();
            _navigationCoordinator.NavigateToUpdateOverviewPage(errorPage);
        }
        
        /// <summary>
        /// Shows only the product icon, whichever PIDs were updated, keeps the page up for 3
        /// seconds, then ends the workflow.
        /// </summary>
        private async Task ShowFinishPage()
        {
            var deviceUpdateResultStep = UpdateOverviewResultStepModel.CreateUpdateResultSuccessStepWithSingleIcon("Your " + _availableFirmware.DisplayName + " has been successfully updated to the latest version." + Environment.NewLine + "Happy gaming!", _updateIconProduct);
            deviceUpdateResultStep.Title = "DONE!";
            _navigationCoordinator.NavigateAwayFromOverlay();
            var deviceUpdateOverviewSteps = new List<UpdateOverviewStepModel>
            {
                deviceUpdateResultStep
            };
            var updateOverviewStepModel = new UpdateOverviewPageModel(deviceUpdateOverviewSteps);
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewStepModel);
            _logger.LogInformation("show finish page");
            
            await Task.Delay(3000);
                
            EndWorkflow();
        }

        /// <summary>
        /// Shared exit for cancel and finish; removes the handler added in StartWorkflow before
        /// signalling completion through the base class.
        /// </summary>
        private void EndWorkflow()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
            _eventAggregator.GetEvent<ProcessStatusEvent>().Unsubscribe(OnProcessStatusEvent);
            SignalWorkflowComplete();
        }

        private UpdateOverviewPageModel CreateErrorPageModel(string message, DelegateCommand onCancel, DelegateCommand onRetry)
        {
            var resultStepModel = UpdateOverviewActionNeededStepModel.SomethingWentWrongAction(message, onCancel, onRetry);

            var deviceUpdateOverviewSteps = new List<UpdateOverviewStepModel>
            {
                resultStepModel
            };
            return new UpdateOverviewPageModel(deviceUpdateOverviewSteps);
        }

        /// <summary>
        /// Deletes all files and subfolders, such as "dongle" and "attachedDevice", before
        /// extraction. A missing folder is a no-op.
        /// </summary>
        private void ClearFirmwareDirectory(string filePath)
        {
            // A missing folder returns at once; ExtractToDirectory creates it afterwards.
            if (!Directory.Exists(filePath))
                return;
            
            var directoryInfo = new DirectoryInfo(filePath);
            foreach (var file in directoryInfo.GetFiles())
            {
                file.Delete();
            }
            foreach (var directory in directoryInfo.GetDirectories())
            {
                // Recursive delete, so nested folders from an earlier extraction are removed as
                // well.
                directory.Delete(true);
            }
        }

        /// <summary>
        /// Returns the extraction folder, not a file list. The folder is a fixed path under the
        /// temp directory, so each run clears and then overwrites the files of the previous run.
        /// </summary>
        private string GetFirmwareFiles(string firmwareArchivePath)
        {
            var extractPath = Path.Join(Path.GetTempPath(), "Altevex", "FirmwareUpdate");
            ClearFirmwareDirectory(extractPath);
            
            // Unzip firmware files
            ZipFile.ExtractToDirectory(firmwareArchivePath, extractPath, true);
            return extractPath;
        }
        
        /// <summary>
        /// PID strings equal to AssociatedProductId or AssociatedBootloaderProductId set the
        /// associated icon; every other PID, including an unrecognised one, sets the product icon.
        /// </summary>
        private void SetIconState(string pid, UpdateStatusIconState updateStatusIconState)
        {
            var metadata = _availableFirmware.DeviceMetadata;
            if (pid == metadata.DeviceIdentifier.AssociatedProductId || pid == metadata.DeviceIdentifier.AssociatedBootloaderProductId)
            {
                _updateIconAssociatedProduct.State = updateStatusIconState;
                return;
            }
            
            _updateIconProduct.State = updateStatusIconState;
        }

        /// <summary>
        /// Requests a fresh PID readout on every call, including each pass of the polling loop.
        /// Non-battery devices need only ProductId; battery devices need both ProductId and
        /// AssociatedProductId, e.g. a battery device with only the associated PID listed returns
        /// false.
        /// </summary>
        private async Task<bool> AllNormalPidsAreConnected()
        {
            var supportedPids = await _vendorSupportedPidProvider.GetSupportedPidsForceNewReadout();
            var productIsConnected = supportedPids.Contains(_availableFirmware.DeviceMetadata.DeviceIdentifier.ProductId);
            var associatedProductIsConnected = _availableFirmware.DeviceMetadata.IsBatteryDevice ? supportedPids.Contains(_availableFirmware.DeviceMetadata.DeviceIdentifier.AssociatedProductId) : true;
            return productIsConnected && associatedProductIsConnected;
        }

        
        /// <summary>
        /// Picks the product icon from DeviceFamily; any family outside the six cases throws
        /// NotImplementedException, which surfaces from the constructor.
        /// </summary>
        private UpdateStatusIconModel GetDeviceIconByFamily()
        {
            UpdateStatusIconModel updateStatusIconModel;

            switch (_availableFirmware.DeviceMetadata.DeviceFamily)
            {
                case DeviceFamily.Unknown:
                    updateStatusIconModel = UpdateStatusIconModel.CreateStatusIconModel(59705,"UNKNOWN");
                break;
            case DeviceFamily.Mouse:
                updateStatusIconModel = UpdateStatusIconModel.CreateStatusIconModel(59726,"MOUSE");
                break;
            case DeviceFamily.Keyboard:
                updateStatusIconModel = UpdateStatusIconModel.CreateStatusIconModel(59728,"KEYBOARD");
                break;
            case DeviceFamily.Headset:
                updateStatusIconModel = UpdateStatusIconModel.CreateStatusIconModel(59724, "HEADSET");
                break;
            case DeviceFamily.Mousepad:
                updateStatusIconModel = UpdateStatusIconModel.CreateStatusIconModel(59727,"MOUSEPAD");
                break;
            case DeviceFamily.Microphone:
                updateStatusIconModel = UpdateStatusIconModel.CreateStatusIconModel(59725,"MICROPHONE");
                break;
            default:
                throw new NotImplementedException("looking for icon for unexpected devicefamily");
            }
            return updateStatusIconModel;

        }
    }
}
