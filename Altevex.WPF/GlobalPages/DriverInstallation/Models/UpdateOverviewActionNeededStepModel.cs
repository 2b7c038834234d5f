/*
 * Adds an optional image URI to the shared step model and supplies factories for steps where the
 * user has to act before the update can continue. Every instance reports the same navigation key,
 * whichever factory built it. The connect step rebuilds the caller's status icons in a
 * not-connected state and adds a Cancel button. The replug steps carry an image from
 * UpdateOverviewActionImage and no buttons. The restart, error and cancel-confirmation steps each
 * show a single Failed icon and list DoLater first, ahead of a second button.
 */
using System;
using System.Collections.Generic;
using Altevex.Controls.Molecules;
using Altevex.SharedCore.Entities;
using Prism.Commands;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    /// <summary>
    /// This class contains and extends the <see cref="UpdateOverviewStepModel"/> with specific data that is useful for an action needed step.
    /// </summary>
    public class UpdateOverviewActionNeededStepModel : UpdateOverviewStepModel
    {
        /// <summary>
        /// Fixed for every instance, while each sibling step model returns its own key, so this
        /// value alone marks a step as action-needed.
        /// </summary>
        public override string NavigationKey => "UpdateOverviewActionNeeded";

        /// <summary>
        /// Set only by the two replug factories; steps from the other factories leave it null.
        /// </summary>
        private Uri _actionImage;
        public Uri ActionImage
        {
            get => _actionImage;
            set => SetProperty(ref _actionImage, value);
        }

        #region Action needed static helper functions

        /// <summary>
        /// Builds new icon models instead of changing the caller's, so the passed-in models keep
        /// their state. Each copy keeps the idle icon and progress, is forced to NotConnected, and
        /// gets "CONNECT" and a line break in front of its label, so a label HEADSET shows as
        /// CONNECT over HEADSET. An empty list gives a step with no icons; a null list throws when
        /// enumerated.
        /// </summary>
        public static UpdateOverviewActionNeededStepModel ConnectAllDevicesAction(List<UpdateStatusIconModel> updateStatusIconModels, DelegateCommand onCancelCommand)
        {
            List<UpdateStatusIconModel> iconModels = new List<UpdateStatusIconModel>();

            foreach (var iconModel in updateStatusIconModels)
            {
                iconModels.Add(new UpdateStatusIconModel
                {
                    IdleIcon = iconModel.IdleIcon,
                    IdleIconColor = System.Windows.Media.Color.FromArgb(81, 255, 255, 255),
                    Progress = iconModel.Progress,
                    State = UpdateStatusIconState.NotConnected,
                    StatusLabel = "CONNECT" + Environment.NewLine + iconModel.StatusLabel
                });
            }

            // Cancel is the only button, and onCancelCommand is stored as given, even when null.
            return new UpdateOverviewActionNeededStepModel()
            {
                StatusIcons = iconModels,
                Title = "CONNECT YOUR HEADSET AND DONGLE",
                Message = "Please ensure your headset cable and wireless dongle are connected to continue the update",
                ActionButtons = new List<UpdateActionButtonModel>
                {
                    UpdateActionButtonModel.Cancel(onCancelCommand)
                }
            };
        }

        /// <summary>
        /// Sets neither status icons nor buttons, so both lists stay null; a null deviceName leaves
        /// an empty gap in the interpolated message.
        /// </summary>
        public static UpdateOverviewActionNeededStepModel ReplugYourDongleAction(string deviceName)
        {
            return new UpdateOverviewActionNeededStepModel()
            {
                ActionImage = UpdateOverviewActionImage.ImageUriWithType(ActionImageType.ReplugDongle),
                Title = "RECONNECT YOUR DONGLE",
                Message =
                    $"Please remove and reconnect the dongle of your {deviceName} to finish the update process.",
            };
        }

        /// <summary>
        /// Differs from the dongle variant by choosing the image from the family: Mouse yields the
        /// mouse replug picture, and every other family yields the dongle picture.
        /// </summary>
        public static UpdateOverviewActionNeededStepModel ReplugYourDeviceAction(string deviceName, DeviceFamily deviceFamily)
        {
            return new UpdateOverviewActionNeededStepModel()
            {
                ActionImage = UpdateOverviewActionImage.GetReplugImage(deviceFamily),
                Title = "RECONNECT YOUR DEVICE",
                Message = $"Please remove and reconnect your {deviceName} to finish the update process.",
            };
        }

        /// <summary>
        /// The single icon is a fresh model with only State set to Failed. onCancel goes to the
        /// Negative DoLater button and onRestart to the Primary Restart button, in that list order.
        /// </summary>
        public static UpdateOverviewActionNeededStepModel RestartRequiredAction(DelegateCommand onCancel, DelegateCommand onRestart)
        {
            return new UpdateOverviewActionNeededStepModel
            {
                StatusIcons = new List<UpdateStatusIconModel>()
                {
                    new UpdateStatusIconModel
                    {
                        State = UpdateStatusIconState.Failed,
                    }
                },
                Title = "RESTART REQUIRED",
                Message = "Please reboot your computer now to complete the update",
                ActionButtons = new List<UpdateActionButtonModel>
                {
                    UpdateActionButtonModel.DoLater(onCancel),
                    UpdateActionButtonModel.Restart(onRestart)
                }
            };
        }

        /// <summary>
        /// Same layout as the restart step, but it shows the caller's message as given and has
        /// TryAgain in place of Restart.
        /// </summary>
        public static UpdateOverviewActionNeededStepModel SomethingWentWrongAction(string message, DelegateCommand onCancel,
            DelegateCommand onTryAgain)
        {
            return new UpdateOverviewActionNeededStepModel
            {
                StatusIcons = new List<UpdateStatusIconModel>()
                {
                    new UpdateStatusIconModel
                    {
                        State = UpdateStatusIconState.Failed,
                    }
                },
                Title = "OOPS!",
                Message = message,
                ActionButtons = new List<UpdateActionButtonModel>
                {
                    UpdateActionButtonModel.DoLater(onCancel),
                    UpdateActionButtonModel.TryAgain(onTryAgain)
                }
            };
        }

        /// <summary>
        /// onDismiss is attached to DoLater and onConfirm to the positive "Yes, Cancel" button, so
        /// swapping the two arguments swaps what the buttons do.
        /// </summary>
        public static UpdateOverviewActionNeededStepModel CancelUpdateAction(DelegateCommand onDismiss,
            DelegateCommand onConfirm)
        {
            return new UpdateOverviewActionNeededStepModel
            {
                StatusIcons = new List<UpdateStatusIconModel>()
                {
                    new UpdateStatusIconModel
                    {
                        State = UpdateStatusIconState.Failed,
                    }
                },
                Title = "WARNING",
                Message = "If you abort the update, all savings will be lost. Do want to cancel it?",
                ActionButtons = new List<UpdateActionButtonModel>
                {
                    UpdateActionButtonModel.DoLater(onDismiss),
                    UpdateActionButtonModel.ConfirmCancel(onConfirm)
                }
            };
        }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="UpdateOverviewActionNeededStepModel"/> class.
        /// </summary>
        public UpdateOverviewActionNeededStepModel()
        {
        }

        #endregion
    }
}
