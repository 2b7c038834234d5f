/*
 * Defines the install step, keyed UpdateOverviewStepInstall, with four factories that share the
 * same unplug warning and differ in title, message, where the icons come from and whether a button
 * is added.
 */
using System.Collections.Generic;
using System.Linq;
using Altevex.Controls.Molecules;
using Prism.Commands;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    public class UpdateOverviewInstallStepModel : UpdateOverviewStepModel
    {
        public override string NavigationKey => "UpdateOverviewStepInstall";

        /// <summary>
        /// Wraps the single icon in a new list and leaves ActionButtons null.
        /// </summary>
        public static UpdateOverviewInstallStepModel
            CreateInstallStepModelWithSingleIcon(UpdateStatusIconModel icon)
        {
            UpdateOverviewInstallStepModel installModel = new UpdateOverviewInstallStepModel()
            {
                Title = "OPTIMIZING ALTEVEX",
                Message = "This may take a few seconds. Please wait.",
                WarningMessage = "PLEASE DON'T UNPLUG YOUR DEVICE",
                StatusIcons = new List<UpdateStatusIconModel>() {icon},
            };

            return installModel;
        }

        /// <summary>
        /// Carries the same title as the preparing step but is built around one main-device icon
        /// and keeps the install navigation key.
        /// </summary>
        public static UpdateOverviewInstallStepModel
            CreateFirmwareStartInstallStepWithMainDeviceIcon(UpdateStatusIconModel productIcon)
        {
            UpdateOverviewInstallStepModel installModel = new UpdateOverviewInstallStepModel()
            {
                Title = "INITIALIZING UPDATE",
                Message =
                    "Altevex is getting your device ready for the firmware update process. This may take a few seconds. Please wait. ",
                WarningMessage = "PLEASE DON'T UNPLUG YOUR DEVICE",
                StatusIcons = new List<UpdateStatusIconModel>() {productIcon},
            };

            return installModel;
        }

        /// <summary>
        /// ToList copies the sequence, so later changes to the caller's collection do not reach the
        /// step; a null sequence throws.
        /// </summary>
        public static UpdateOverviewInstallStepModel CreateFirmwareInstallingStepWithMultipleIcons(
            IEnumerable<UpdateStatusIconModel> icons)
        {
            return new UpdateOverviewInstallStepModel()
            {
                Title = "UPDATE IN PROGRESS",
                Message =
                    "Please wait while your device is updated to the latest firmware. Do not close Altevex or disconnect your device.",
                WarningMessage = "PLEASE DON'T UNPLUG YOUR DEVICE",
                StatusIcons = icons.ToList(),
            };
        }

        /// <summary>
        /// The only factory here that adds a button, and it builds that button directly instead of
        /// through UpdateActionButtonModel.Positive, so the button keeps IconCode 0 and the zero
        /// IconFloat value rather than the positive icon settings.
        /// </summary>
        public static UpdateOverviewInstallStepModel CreateInstallStepModelWithSingleIconAndActionButton(
            UpdateStatusIconModel icon, DelegateCommand command)
        {
            UpdateOverviewInstallStepModel installModel = new UpdateOverviewInstallStepModel()
            {
                Title = "START INSTALLATION",
                Message = "Click on install to start the installation",
                WarningMessage = "PLEASE DON'T UNPLUG YOUR DEVICE",
                StatusIcons = new List<UpdateStatusIconModel>() {icon},
                ActionButtons = new List<UpdateActionButtonModel>()
                    {new UpdateActionButtonModel() {ActionCommand = command, Label = "INSTALL", Type = AltevexButtonType.Positive} }
            };

            return installModel;
        }

        public UpdateOverviewInstallStepModel()
        {
        }
    }
}
