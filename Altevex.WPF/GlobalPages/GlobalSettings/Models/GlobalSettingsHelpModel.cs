/*
 * An empty settings model for the help tab that adds nothing to Title.
 */
namespace Altevex.WPF.GlobalPages.GlobalSettings.Models
{
    public class GlobalSettingsHelpModel : GlobalSettingsModel
    {
        #region Construtor

        public GlobalSettingsHelpModel()
        {
        }

        #endregion
    }
}
