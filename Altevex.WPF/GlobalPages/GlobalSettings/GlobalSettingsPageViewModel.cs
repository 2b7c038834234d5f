using System.Collections.Generic;
using System.Linq;
using MediatR;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.SharedCore.Entities;
using Altevex.WPF.Abstractions;
using Altevex.WPF.GlobalPages.GlobalSettings.Controls;
using Altevex.WPF.GlobalPages.GlobalSettings.Factories;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.GlobalSettings
{
    /// <summary>
    /// View model for the global settings overlay: the buttons of its tabs (the ones still in
    /// development only in developer mode), each opening its tab in the page's tab region.
    /// </summary>
    public class GlobalSettingsPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IMediator _mediator;
        private readonly bool _showFeaturesInDevelopment;

        private IList<NavigationButtonControlModel> _mainSettings;

        public GlobalSettingsPageViewModel(INavigationCoordinator navigationCoordinator, IMediator mediator,
            IOptions<DeveloperModeConfiguration> developerModeConfiguration)
        {
            _navigationCoordinator = navigationCoordinator;
            _mediator = mediator;
            _showFeaturesInDevelopment = developerModeConfiguration.Value.ShowFeaturesInDevelopment;
            NavigateToTabCommand = new DelegateCommand<NavigationButtonControlModel>(NavigateToTab);
            GoBackCommand = new DelegateCommand(() => _navigationCoordinator.NavigateAwayFromOverlay());
        }

        public IList<NavigationButtonControlModel> MainSettings
        {
            get => _mainSettings;
            set => SetProperty(ref _mainSettings, value);
        }

        public DelegateCommand<NavigationButtonControlModel> NavigateToTabCommand { get; }

        public DelegateCommand GoBackCommand { get; }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The buttons are built anew on each visit, and the first visible tab is opened.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            MainSettings = NavigationButtonFactory.CreateMainSettings(_showFeaturesInDevelopment);

            NavigateToTab(MainSettings.FirstOrDefault(button => button.IsVisible && button.NavigationKey != null));

            _mediator.Publish(new PageVisitNotification("GlobalSettingsPage", null));
        }

        /// <summary>
        /// A button without a navigation key opens nothing.
        /// </summary>
        private void NavigateToTab(NavigationButtonControlModel button)
        {
            if (button?.NavigationKey == null)
            {
                return;
            }

            foreach (var settingsButton in MainSettings)
            {
                settingsButton.State = settingsButton == button ? NavigationButtonState.Active : NavigationButtonState.Idle;
            }

            _navigationCoordinator.NavigateToGlobalSettingsTab(button.NavigationKey);
        }
    }
}
