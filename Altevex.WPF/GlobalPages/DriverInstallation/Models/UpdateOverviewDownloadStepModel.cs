/*
 * Defines the download step, keyed UpdateOverviewStepDownload. Its factory wraps exactly one
 * caller-supplied status icon in a new list and adds the fixed downloading title, the wait message
 * and the unplug warning. No action buttons are set, so that list stays null.
 */
using System.Collections.Generic;
using Altevex.Controls.Molecules;
using Prism.Commands;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    public class UpdateOverviewDownloadStepModel : UpdateOverviewStepModel
    {
        public override string NavigationKey => "UpdateOverviewStepDownload";

        public static UpdateOverviewDownloadStepModel CreateDownloadStepModelWithSingleIcon(UpdateStatusIconModel icon)
        {
            UpdateOverviewDownloadStepModel downloadModel = new UpdateOverviewDownloadStepModel()
            {
                Title = "DOWNLOADING",
                Message = "This may take a few seconds. Please wait.",
                WarningMessage = "PLEASE DON'T UNPLUG YOUR DEVICE",
                StatusIcons = new List<UpdateStatusIconModel>() {icon},
            };

            return downloadModel;
        }

        public UpdateOverviewDownloadStepModel()
        {

        }
    }
}
