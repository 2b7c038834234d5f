/*
 * Defines the result step, keyed UpdateOverviewStepResult. Its factory shows the caller's message
 * under a fixed UPDATE DONE title with a single status icon, and sets no warning or buttons, so
 * both stay null.
 */
using System.Collections.Generic;
using Altevex.Controls.Molecules;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    public class UpdateOverviewResultStepModel : UpdateOverviewStepModel
    {
        public override string NavigationKey => "UpdateOverviewStepResult";

        public static UpdateOverviewResultStepModel
            CreateUpdateResultSuccessStepWithSingleIcon(string message, UpdateStatusIconModel icon)
        {
            UpdateOverviewResultStepModel resultModel = new UpdateOverviewResultStepModel()
            {
                Title = "UPDATE DONE",
                Message = message,
                StatusIcons = new List<UpdateStatusIconModel>() {icon},
            };

            return resultModel;
        }

        public UpdateOverviewResultStepModel()
        {
        }
    }
}
