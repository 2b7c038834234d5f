/*
 * An empty settings model for the preferences tab, using only the inherited Title.
 */
namespace Altevex.WPF.GlobalPages.GlobalSettings.Models
{
    public class GlobalSettingsPreferencesModel : GlobalSettingsModel
    {
        #region Construtor

        public GlobalSettingsPreferencesModel()
        {
        }

        #endregion
    }
}
