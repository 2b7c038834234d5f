/*
 * Page view model for a profile-operator overlay. When navigated to with a profile name parameter,
 * it shows that name and loads the application's active profile into AltevexProfile. GoBackCommand
 * closes the overlay through the navigation coordinator.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Threading.Tasks;
using Altevex.WPF.Abstractions;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.QueryDevices;

namespace Altevex.WPF.Device.ProfileOperator
{
    public class ProfileOperatorPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IAltevexApplication _altevexApplication;

        private string _currentProfileName;
        public string CurrentProfileName
        {
            get => _currentProfileName;
            set => SetProperty(ref _currentProfileName, value);
        }

        private AltevexProfile _altevexProfile;
        public AltevexProfile AltevexProfile
        {
            get => _altevexProfile;
            set => SetProperty(ref _altevexProfile, value);
        }


        public ProfileOperatorPageViewModel(INavigationCoordinator navigationCoordinator, IAltevexApplication altevexApplication)
        {
            _navigationCoordinator = navigationCoordinator;
            _altevexApplication = altevexApplication;
            GoBackCommand = new DelegateCommand(GoBack);
        }

        private void GoBack()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
        }
        public DelegateCommand GoBackCommand { get; }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the page, so a
        /// navigation without the parameter leaves the previous name and profile in place.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
           
        }

        /// <summary>
        /// Prism does not await this async void handler, so the page can appear before
        /// AltevexProfile is filled.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.TryGetValue("ProfileOperatorConfigurationParameter",
                out string name))
            {
                await MapConfigurationToProps(name);
            }
        }

        private async Task MapConfigurationToProps(string config)
        {
            CurrentProfileName = config;
            // Fetches whatever profile is active rather than one looked up by the name just
            // stored.
            AltevexProfile = await _altevexApplication.GetActiveProfile();
        }
    }
}
