/*
 * Drives the user through a mandatory software update: it shows an update-required page, downloads
 * the update when the user accepts, installs it, and reports the result on overlay pages.
 * StartWorkflow shows the first page and subscribes to process status events, and the page's
 * Update button runs DownloadAndInstall, which hands a successful download to InstallSoftware. The
 * install outcome arrives later as a ProcessStatusEvent matched by _processId. A success status,
 * or Cancel on an error page, leads to EndWorkflow, which unsubscribes and signals completion,
 * while Retry on an error page reruns the download. One status icon model is shared by every page,
 * so setting its State updates whichever page is shown.
 */
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.AltevexApplication.ExecuteProcess.Models;
using Altevex.AltevexApplication.SoftwareUpdate;
using Altevex.AltevexApplication.SoftwareUpdate.Commands;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.WPF.Abstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Altevex.Controls.Molecules;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.UpdateWorkflows
{
    public class UpdateAvailableForDownloadAltevexSoftwareWorkflow : AwaitableWorkflow
    {
        #region Fields
        private readonly INavigationCoordinator _navigationCoordinator;

        private readonly IAltevexSoftwareUpdateRequestHandler _requestHandler;

        private readonly IEventAggregator _eventAggregator;

        private readonly AltevexSoftwareUpdateAvailableInfo _info;

        /// <summary>
        /// Created once per workflow and passed to PerformSoftwareUpdate; status events carrying
        /// any other correlation id are ignored, and every retry reuses this same id.
        /// </summary>
        private readonly Guid _processId = Guid.NewGuid();

        /// <summary>
        /// Shared by every step page built in this class, so a State change shows on whichever page
        /// is displayed; the factory starts it Pending.
        /// </summary>
        private UpdateStatusIconModel _updateIcon = UpdateStatusIconModel.CreateStatusIconModel(0xE955);
        #endregion

        #region Cstor(s)
        public UpdateAvailableForDownloadAltevexSoftwareWorkflow(INavigationCoordinator navigationCoordinator, IAltevexSoftwareUpdateRequestHandler requestHandler, IEventAggregator eventAggregator, AltevexSoftwareUpdateAvailableInfo info)
        {
            _navigationCoordinator = navigationCoordinator;
            _requestHandler = requestHandler;
            _eventAggregator = eventAggregator;
            _info = info;

            // The factory was called without a label, so the label is filled in here from the
            // update info.
            _updateIcon.StatusLabel = info.DisplayName;
        }
        #endregion

        public override void StartWorkflow()
        {
            var updateRequiredStep = UpdateOverviewUpdateRequiredStepModel.CreateUpdateRequiredPageWithSingleIcon(_updateIcon, new DelegateCommand(DownloadAndInstall));
            var pageModel = new UpdateOverviewPageModel(new List<UpdateOverviewStepModel> { updateRequiredStep });

            _navigationCoordinator.NavigateToUpdateOverviewPage(pageModel);

            // Subscribed on the UI thread because the handler navigates and changes bound models;
            // the subscription lasts until EndWorkflow.
            _eventAggregator.GetEvent<ProcessStatusEvent>().Subscribe(OnProcessStatusEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// async void because it is the target of DelegateCommands, the Update button and the error
        /// page's Retry; each run builds fresh download and install pages, so a retry starts again
        /// from the download step.
        /// </summary>
        private async void DownloadAndInstall()
        {
            var downloadStepModel = new UpdateOverviewDownloadStepModel()
            {
                Title = "DOWNLOADING",
                Message = $"This may take a few seconds. {Environment.NewLine} Please wait.",
                WarningMessage = $"PLEASE DON'T SHUT DOWN {Environment.NewLine} YOUR PC",
                StatusIcons = new List<UpdateStatusIconModel>() { _updateIcon }
            };

            var installStepModel = new UpdateOverviewInstallStepModel()
            {
                Title = $"OPTIMIZING ALTEVEX",
                Message = $"This may take a few seconds. {Environment.NewLine} Please wait.",
                WarningMessage = $"PLEASE DON'T SHUT DOWN {Environment.NewLine} YOUR PC",
                StatusIcons = new List<UpdateStatusIconModel>() { _updateIcon },
            };

            UpdateOverviewInstallStepModel.CreateInstallStepModelWithSingleIcon(_updateIcon);

            var pages = new List<UpdateOverviewStepModel> { downloadStepModel, installStepModel };

            var updateOverviewDownloadAndInstall = new UpdateOverviewPageModel(pages);

            // The overlay is left before the new page is shown, the same sequence used for every
            // page switch in this class.
            _navigationCoordinator.NavigateAwayFromOverlay();
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewDownloadAndInstall);
            _updateIcon.State = UpdateStatusIconState.Busy;

            var updateCommand = new DownloadAltevexSoftwareUpdateCommand(_info.Version, _info.Location);
            var response = await _requestHandler.DownloadAvailableUpdate(updateCommand, default);

            // On success the response's Location, the downloaded file, goes to the installer;
            // otherwise the download step's warning is carried onto the error page.
            if (response.Success)
            {
                string fileLocation = response.Location;

                await InstallSoftware(updateOverviewDownloadAndInstall, fileLocation);

            }
            else
            {
                var errorMessage = $"Something went wrong. Please check {Environment.NewLine} your internet connection and try again.";
                ShowErrorPage(errorMessage, downloadStepModel.WarningMessage);
            }
        }

        private async Task InstallSoftware(UpdateOverviewPageModel updateOverviewDownloadAndInstall, string fileLocation)
        {
            // Moves the page from the download step to the install step, the second entry in its
            // list, before installing starts.
            updateOverviewDownloadAndInstall.NextStep();
            _updateIcon.State = UpdateStatusIconState.Icon;

            try
            {
                // Returning from this call is not the success signal; the outcome comes back as a
                // ProcessStatusEvent tagged with _processId, and only an exception here shows the
                // error page directly.
                await _requestHandler.PerformSoftwareUpdate(fileLocation, _processId);
            }
            catch (Exception)
            {
                ShowErrorPage("There was an error installing the update");
            }

        }

        /// <summary>
        /// Ignores events for other processes. On success it shows the success page, waits 1.5
        /// seconds so that page stays visible, then ends the workflow; any other status shows the
        /// error page and keeps the subscription, so a retried install can still be reported.
        /// </summary>
        private async void OnProcessStatusEvent(ProcessStatus processStatus)
        {
            if (processStatus.CorrelationId == _processId)
            {
                if (processStatus.ProcessExecuterStatus == ProcessExecuterStatus.Success)
                {
                    UpdateOverviewPageModel updateOverviewPageModel = CreateSuccessPageModel();
                    _navigationCoordinator.NavigateAwayFromOverlay();
                    _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewPageModel);
                    _updateIcon.State = UpdateStatusIconState.Success;
                    await Task.Delay(1500);

                    EndWorkflow();
                }
                else
                {
                    ShowErrorPage("There was an error installing the update");
                }
            }
        }

        /// <summary>
        /// Cancel ends the workflow and Retry reruns DownloadAndInstall; the optional warning is
        /// passed on to the error step.
        /// </summary>
        private void ShowErrorPage(string errorMessage, string? warningMessage = null)
        {
            var updateOverviewPageModelError = CreateErrorPageModel(errorMessage,
                new DelegateCommand(() => { EndWorkflow(); }),
                new DelegateCommand(DownloadAndInstall),
                warningMessage);

            _navigationCoordinator.NavigateAwayFromOverlay();
            _navigationCoordinator.NavigateToUpdateOverviewPage(updateOverviewPageModelError);
        }

        /// <summary>
        /// Unsubscribing here means that once the workflow has ended, no later status event can
        /// navigate again.
        /// </summary>
        private void EndWorkflow()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
            _eventAggregator.GetEvent<ProcessStatusEvent>().Unsubscribe(OnProcessStatusEvent);
            SignalWorkflowComplete();
        }

        private UpdateOverviewPageModel CreateErrorPageModel(string message, DelegateCommand onCancel, DelegateCommand onRetry)
        {
            var step = UpdateOverviewActionNeededStepModel.SomethingWentWrongAction(message, onCancel, onRetry);
            return new UpdateOverviewPageModel(new List<UpdateOverviewStepModel> { step });
        }


        private UpdateOverviewPageModel CreateErrorPageModel(string message, DelegateCommand onCancel, DelegateCommand onRetry, string warningMessage)
        {
            var step = UpdateOverviewActionNeededStepModel.SomethingWentWrongAction(message, onCancel, onRetry);
            // A null, empty or whitespace warning is stored as null, so the error step only
            // carries a warning that has content.
            step.WarningMessage = string.IsNullOrWhiteSpace(warningMessage) ? null : warningMessage;
            return new UpdateOverviewPageModel(new List<UpdateOverviewStepModel> { step });
        }

        private UpdateOverviewPageModel CreateSuccessPageModel()
        {
            var step = UpdateOverviewResultStepModel.CreateUpdateResultSuccessStepWithSingleIcon("Software was updated sucessfully.", _updateIcon);

            return new UpdateOverviewPageModel(new List<UpdateOverviewStepModel> { step });
        }

    }
}
