/*
 * Step model for the update-required screen, built only through static factories that fix the
 * title, word the message for the application or for a named device, and attach one Update button
 * bound to the given command.
 */
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    public class UpdateOverviewUpdateRequiredStepModel : UpdateOverviewStepModel
    {
        #region Properties

        public override string NavigationKey => "UpdateOverviewStepUpdateRequired";

        #endregion

        #region Methods

        /// <summary>
        /// The icon list holds exactly the given instance, so later changes to that icon object,
        /// such as its State, show on this step.
        /// </summary>
        public static UpdateOverviewUpdateRequiredStepModel CreateUpdateRequiredPageWithSingleIcon(UpdateStatusIconModel icon, DelegateCommand onUpdate)
        {
            UpdateOverviewUpdateRequiredStepModel updateOverviewUpdateRequiredStepModel = new UpdateOverviewUpdateRequiredStepModel()
            {
                Title = "UPDATE REQUIRED",
                Message = "Hey, there is a mandatory update available for ALTEVEX. Please install, if you want to continue using the Software",
                ActionButtons = new List<UpdateActionButtonModel>() { UpdateActionButtonModel.Update(onUpdate) },
                StatusIcons = new List<UpdateStatusIconModel>() { icon }
            };

            return updateOverviewUpdateRequiredStepModel;
        }

        /// <summary>
        /// The device name is interpolated as it is; a null name leaves an empty gap in the message
        /// text.
        /// </summary>
        public static UpdateOverviewUpdateRequiredStepModel CreateUpdateRequiredPageForDeviceWithSingleIcon(string deviceName, UpdateStatusIconModel icon, DelegateCommand onUpdate)
        {
            UpdateOverviewUpdateRequiredStepModel updateOverviewUpdateRequiredStepModel = new UpdateOverviewUpdateRequiredStepModel()
            {
                Title = "UPDATE REQUIRED",
                Message = $"A mandatory firmware update is now available for your {deviceName}. Please install it to continue using your device.",
                ActionButtons = new List<UpdateActionButtonModel>() { UpdateActionButtonModel.Update(onUpdate) },
                StatusIcons = new List<UpdateStatusIconModel>() { icon }
            };

            return updateOverviewUpdateRequiredStepModel;
        }

        /// <summary>
        /// Builds the single-icon model with a null icon, then replaces that list with a copy of
        /// icons, so later changes to the passed sequence do not reach the step; a null icons
        /// argument makes ToList throw ArgumentNullException.
        /// </summary>
        public static UpdateOverviewUpdateRequiredStepModel CreateUpdateRequiredPageForDeviceWithMultipleIcons(string deviceName, IEnumerable<UpdateStatusIconModel> icons, DelegateCommand onUpdate)
        {
            UpdateOverviewUpdateRequiredStepModel updateOverviewUpdateRequiredStepModel = CreateUpdateRequiredPageForDeviceWithSingleIcon(deviceName, null, onUpdate);
            updateOverviewUpdateRequiredStepModel.StatusIcons = icons.ToList();

            return updateOverviewUpdateRequiredStepModel;
        }

        #endregion
    }
}
