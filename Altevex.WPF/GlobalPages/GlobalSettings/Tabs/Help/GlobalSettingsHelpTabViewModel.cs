/*
 * Runs the help tab. On each navigation it takes its model from a navigation parameter and
 * publishes a page-visit notification. It is kept out of the navigation journal.
 */
using MediatR;

using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.GlobalSettings.Models;

using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Help
{
    public class GlobalSettingsHelpTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        #region Fields

        private GlobalSettingsHelpModel _settingsHelp;

        private IMediator _mediator;

        #endregion

        #region Constructors

        public GlobalSettingsHelpTabViewModel(IMediator mediator)
        {
            _mediator = mediator;
        }

        #endregion

        #region Properties

        public GlobalSettingsHelpModel SettingsHelp
        {
            get { return _settingsHelp; }
            set { SetProperty(ref _settingsHelp, value); }
        }

        #endregion

        #region INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            NavigationParameters parameters = navigationContext.Parameters;

            // The model comes from the caller's "GlobalSettingsTabModelParameter" value. If that
            // value is not a GlobalSettingsHelpModel, SettingsHelp becomes null.
            SettingsHelp = parameters["GlobalSettingsTabModelParameter"] as GlobalSettingsHelpModel;

            // The notification is published without awaiting it.
            _mediator.Publish(new PageVisitNotification("GlobalSettingsPage", "GlobalSettingsHelpTab"));
        }

        #endregion

        #region IJournalAware

        /// <summary>
        /// Returning false tells Prism not to record this tab in the navigation journal.
        /// </summary>
        public bool PersistInHistory()
        {
            return false;
        }

        #endregion
    }
}
