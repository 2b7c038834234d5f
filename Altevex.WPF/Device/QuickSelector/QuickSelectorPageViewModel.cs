/*
 * Backs the quick-selector overlay page. Its only behaviour is GoBackCommand, which asks the
 * navigation coordinator to leave the overlay.
 */
using Altevex.WPF.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.QuickSelector
{
    public class QuickSelectorPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationCoordinator _navigationCoordinator;

        public DelegateCommand GoBackCommand { get; }

        public QuickSelectorPageViewModel(INavigationCoordinator navigationCoordinator)
        {
            _navigationCoordinator = navigationCoordinator;
            GoBackCommand = new DelegateCommand(GoBack);
        }

        private void GoBack()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
        }

        /// <summary>
        /// Returning true makes Prism reuse this one instance for each navigation to the page
        /// instead of creating a new view model.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
