using MediatR;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.GlobalSettings.Models;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Preferences
{
    /// <summary>
    /// View model for the preferences tab. Like the help tab, it only takes its model from the
    /// navigation parameters and logs the visit.
    /// </summary>
    public class GlobalSettingsPreferencesTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private GlobalSettingsPreferencesModel _settingsPreferences;

        private readonly IMediator _mediator;

        public GlobalSettingsPreferencesTabViewModel(IMediator mediator)
        {
            _mediator = mediator;
        }

        public GlobalSettingsPreferencesModel SettingsPreferences
        {
            get { return _settingsPreferences; }
            set { SetProperty(ref _settingsPreferences, value); }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Null when the parameter is missing or of another type.
            SettingsPreferences = navigationContext.Parameters["GlobalSettingsTabModelParameter"] as GlobalSettingsPreferencesModel;

            _mediator.Publish(new PageVisitNotification("GlobalSettingsPage", "GlobalSettingsPreferencesTab"));
        }

        public bool PersistInHistory()
        {
            return false;
        }
    }
}
