/*
 * View model for an overlay page showing one AimoSceneModel: the scene arrives as the "AimoScene"
 * navigation parameter, and GoBackCommand closes the overlay through the navigation coordinator.
 */
using Altevex.AltevexApplication.Models;
using Altevex.WPF.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.AimoCatalogue
{
    public class AimoCataloguePageViewModel : BindableBase, INavigationAware
    {
        private DelegateCommand _goBackCommand;
        public DelegateCommand GoBackCommand
        {
            get => _goBackCommand;
            set => SetProperty(ref _goBackCommand, value);
        }
        private AimoSceneModel _aimoScene;
        public AimoSceneModel AimoScene
        {
            get => _aimoScene;
            set => SetProperty(ref _aimoScene, value);
        }

        private readonly INavigationCoordinator _navigationCoordinator;

        public AimoCataloguePageViewModel(INavigationCoordinator navigationCoordinator)
        {
            _navigationCoordinator = navigationCoordinator;
            GoBackCommand = new DelegateCommand(GoBack);
        }

        /// <summary>
        /// Returning true lets the region reuse this instance for every navigation, with
        /// OnNavigatedTo replacing the scene each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The as cast yields null when the parameter is missing or of another type, so
            // AimoScene is then cleared rather than an exception thrown.
            var aimoScene = navigationContext.Parameters["AimoScene"] as AimoSceneModel;
            AimoScene = aimoScene;
        }

        void GoBack()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
        }
    }
}
