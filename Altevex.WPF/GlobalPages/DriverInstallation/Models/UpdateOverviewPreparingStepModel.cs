using System.Collections.Generic;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    /// <summary>
    /// Step model for the preparing stage; its key matches the name the preparing view model
    /// reports.
    /// </summary>
    public class UpdateOverviewPreparingStepModel : UpdateOverviewStepModel
    {
        public override string NavigationKey => "UpdateOverviewPreparing";

        #region Helpers

        /// <summary>
        /// Creates an preparing model based on the given values.
        /// </summary>
        /// <param name="updateStatusIconModels">The status icons that should be shown on the preparing stage.</param>
        /// <returns>An instance of the <see cref="UpdateOverviewPreparingStepModel"/>.</returns>
        public static UpdateOverviewPreparingStepModel CreatePreparingStep(
            List<UpdateStatusIconModel> updateStatusIconModels)
        {
            // Stores the caller's list itself, not a copy; adding or removing items raises no
            // change notification.
            return new UpdateOverviewPreparingStepModel
            {
                Title = "INITIALIZING UPDATE",
                StatusIcons = updateStatusIconModels,
                Message =
                    "ALTEVEX is getting your device ready for the firmware update process. This may take a few seconds. Please wait.",
                WarningMessage = "PLEASE DON'T UNPLUG YOUR DEVICE"
            };
        }

        #endregion
    }
}
