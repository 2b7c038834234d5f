/*
 * Base for the settings page models, providing a Title that raises change notification through
 * Prism's BindableBase.
 */
using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Models
{
    public class GlobalSettingsModel : BindableBase
    {
        #region Fields

        private string _title;

        #endregion

        #region Construtor

        public GlobalSettingsModel()
        {
        }

        #endregion

        #region Properties

        public string Title
        {
            get { return _title; }
            // SetProperty raises PropertyChanged only if the new string differs from the current
            // one.
            set { SetProperty(ref _title, value); }
        }

        #endregion
    }
}
