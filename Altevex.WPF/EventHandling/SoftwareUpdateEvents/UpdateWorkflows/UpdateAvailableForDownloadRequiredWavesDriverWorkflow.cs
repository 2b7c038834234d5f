/*
 * Drives the UI for downloading an external driver update and starting its OS-side installation.
 * StartWorkflow shows an update-required page whose command starts DownloadAndInstall, and it
 * subscribes to process status events on the UI thread. DownloadAndInstall shows download and
 * install steps, downloads the driver, advances to the install step and starts the driver update
 * tagged with this workflow's process id. The install outcome arrives later through
 * OnProcessStatusEvent, which shows a restart prompt on success or an error page otherwise. The
 * error page offers cancel, which ends the workflow, or retry, which runs DownloadAndInstall
 * again. EndWorkflow closes the overlay, unsubscribes and signals completion through the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Commands;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Events;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.AltevexApplication.ExecuteProcess.Models;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.WPF.Abstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Commands;
using Prism.Events;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.UpdateWorkflows
{
    /// <summary>
    /// Contains the Download and Install workflow steps and corresponding UI status updates for downloading external
    /// drivers updates which will be installed by the OS mechanism
    /// </summary>
    public class UpdateAvailableForDownloadRequiredWavesDriverWorkflow : AwaitableWorkflow
    {
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IExternalDriverRequestHandler _requestHandler;
        private readonly IOperatingSystemHostLifetime _operatingSystemHost;
        private readonly IEventAggregator _eventAggregator;
        private readonly ExternalDriverUpdateAvailableInfo _info;

        /// <summary>
        /// The same icon instance is passed to every page this workflow builds, and its State is
        /// changed in place during download and install.
        /// </summary>
        private UpdateStatusIconModel _wavesIcon = UpdateStatusIconModel.CreateStatusIconModel(0xE96B, null);
        /// <summary>
        /// Correlation id sent with the driver update, so that only status events from this
        /// workflow's installation are acted on; a retry reuses the same id.
        /// </summary>
        private readonly Guid _processId = Guid.NewGuid();

        public UpdateAvailableForDownloadRequiredWavesDriverWorkflow(
            INavigationCoordinator navigationCoordinator,
            IExternalDriverRequestHandler requestHandler,
            IOperatingSystemHostLifetime operatingSystemHost,
            IEventAggregator eventAggregator,
            ExternalDriverUpdateAvailableInfo info)
        {
            _navigationCoordinator = navigationCoordinator;
            _requestHandler = requestHandler;
            _operatingSystemHost = operatingSystemHost;
            _eventAggregator = eventAggregator;
            _info = info;

            _wavesIcon.StatusLabel = info.DisplayName;
        }

        /// <inheritdoc/>
        public override void StartWorkflow()
        {
            var updateRequiredPageModel = UpdateOverviewUpdateRequiredStepModel.CreateUpdateRequiredPageWithSingleIcon(
                _wavesIcon,
                new DelegateCommand(() => DownloadAndInstall()));

            var updateOverview = new UpdateOverviewPageModel(new List<UpdateOverviewStepModel> { updateRequiredPageModel });
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverview);
            // The subscription lasts until EndWorkflow; ThreadOption.UIThread makes Prism deliver
            // OnProcessStatusEvent on the UI thread.
            _eventAggregator.GetEvent<ProcessStatusEvent>().Subscribe(OnProcessStatusEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Reached from the update-required page command and from the error page's retry command,
        /// and each run builds a fresh two-step page.
        /// </summary>
        private async void DownloadAndInstall()
        {
            var downloadStep = UpdateOverviewDownloadStepModel.CreateDownloadStepModelWithSingleIcon(_wavesIcon);
            var installStep = UpdateOverviewInstallStepModel.CreateInstallStepModelWithSingleIcon(_wavesIcon);
            var updateRequiredPageModel = new UpdateOverviewPageModel(new List<UpdateOverviewStepModel> { downloadStep, installStep });

            _navigationCoordinator.NavigateAwayFromOverlay();
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateRequiredPageModel);

            // Set state to indeterminate
            _wavesIcon.State = Altevex.Controls.Molecules.UpdateStatusIconState.Pending;

            var request = new DownloadDeviceExternalDriverCommand(_info.DevicePid, _info.Location);
            // ConfigureAwait(true) resumes on the captured context, so the step and icon updates
            // below run on the calling thread, which is the UI thread when a command triggers this
            // method.
            ResourceExternalDriverDownloadResult downloadResult = await _requestHandler.DownloadAvailableUpdate(request, CancellationToken.None).ConfigureAwait(true);
            if (downloadResult.Success)
            {
                // Moves the page from the download step to the install step.
                updateRequiredPageModel.NextStep();
                _wavesIcon.State = Altevex.Controls.Molecules.UpdateStatusIconState.Active;
                try
                {
                    // Only exceptions raised while starting the update are caught here; success or
                    // failure of the installation itself is handled in OnProcessStatusEvent.
                    await _requestHandler.PerformDriverUpdate(downloadResult.Location, _processId);
                }
                catch (Exception)
                {
                    ShowErrorPage("An error occurred during the driver software installation");
                }
            }
            else
            {
                ShowErrorPage(downloadResult.ErrorMessage);
            }
        }

        private async void OnProcessStatusEvent(ProcessStatus processStatus)
        {
            // Status events from other processes are ignored.
            if (processStatus.CorrelationId != _processId)
            {
                return;
            }

            // Any status other than Success, including intermediate ones, leads to the error page.
            if (processStatus.ProcessExecuterStatus == ProcessExecuterStatus.Success)
            {
                PromptUserForRestart();
            }
            else
            {
                ShowErrorPage("An error occurred during the driver software installation");
            }
        }

        private void PromptUserForRestart()
        {
            // The restart page offers ending the workflow without a reboot or rebooting the host;
            // rebooting does not call EndWorkflow.
            var updateRequiredPageModel = new UpdateOverviewPageModel(new List<UpdateOverviewStepModel>
            {
                UpdateOverviewActionNeededStepModel.RestartRequiredAction(
                    new DelegateCommand(() => EndWorkflow()),
                    new DelegateCommand(() => RebootPc())),
            });

            _navigationCoordinator.NavigateToUpdateOverviewPage(updateRequiredPageModel);
        }

        private void ShowErrorPage(string errorMessage)
        {
            var errorOverview = CreateErrorPageModel(
                errorMessage,
                new DelegateCommand(() => EndWorkflow()),
                new DelegateCommand(() => DownloadAndInstall()));

            _navigationCoordinator.NavigateAwayFromOverlay();
            _navigationCoordinator.NavigateToUpdateOverviewPage(errorOverview);
        }

        /// <summary>
        /// Unsubscribing stops later status events from reaching this instance once it has
        /// signalled completion.
        /// </summary>
        private void EndWorkflow()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
            _eventAggregator.GetEvent<ProcessStatusEvent>().Unsubscribe(OnProcessStatusEvent);
            SignalWorkflowComplete();
        }

        private UpdateOverviewPageModel CreateErrorPageModel(
            string message,
            DelegateCommand onCancel,
            DelegateCommand onRetry)
        {
            var actionNeeded = UpdateOverviewActionNeededStepModel.SomethingWentWrongAction(
                message,
                onCancel,
                onRetry);

            return new UpdateOverviewPageModel(new List<UpdateOverviewStepModel>
            {
                actionNeeded,
            });
        }

        private UpdateOverviewPageModel CreateSuccessPageModel()
        {
            var successResult = UpdateOverviewResultStepModel.CreateUpdateResultSuccessStepWithSingleIcon(
                "Waves driver has sucessfully been updated.",
                _wavesIcon);

            return new UpdateOverviewPageModel(new List<UpdateOverviewStepModel>
            {
                successResult,
            });
        }

        private void RebootPc()
        {
            _operatingSystemHost.RebootHost();
        }
    }
}
