using System;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.Stage.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Altevex.WPF.Device.Stage
{
    /// <summary>
    /// Hides the stage navigation controls while device configuration opens, and shows them again
    /// once the stage is reached.
    /// </summary>
    public class StageDisplayNavigationBarViewModel : BindableBase
    {
        private bool _isHindingControlsOnNavigation;

        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IEventAggregator _eventAggregator;
        
        public DelegateCommand ShowQuickSelectorCommand { get; }

        public DelegateCommand ShowGlobalSettingsCommand { get; }

        public StageDisplayNavigationBarViewModel(INavigationCoordinator navigationCoordinator, IEventAggregator eventAggregator)
        {
            _navigationCoordinator = navigationCoordinator;
            _eventAggregator = eventAggregator;

            //It is necessary for us to create a delegate command rather than create
            //a "DelegateCommandBase" in application resources otherwise the circular
            //reference dependancy flags up in the DryIoc container because a DelegateCommand
            //requires a reference to the Application instance in which its constructed.
            ShowQuickSelectorCommand = new DelegateCommand(ShowQuickSelectorOverlay);
            ShowGlobalSettingsCommand = new DelegateCommand(_navigationCoordinator.NavigateToGlobalSettingsPage);

            // The flag is driven only by these two events. If the stage is never navigated to
            // again, the controls stay hidden.
            _eventAggregator.GetEvent<NavigatingToDeviceConfiguration>()
                            .Subscribe(OnNavigatingToDeviceConfiguration);
            _eventAggregator.GetEvent<ToStageNavigated>().Subscribe(OnToStageNavigated);
        }

        public bool IsHidingControlsOnNavigation
        {
            get => _isHindingControlsOnNavigation;
            set => SetProperty(ref _isHindingControlsOnNavigation, value);
        }

        private void OnToStageNavigated()
        {
            IsHidingControlsOnNavigation = false;
        }

        private void OnNavigatingToDeviceConfiguration()
        {
            // Set before the navigation completes, so the controls are already hidden during the
            // transition.
            IsHidingControlsOnNavigation = true;
        }

        private void ShowQuickSelectorOverlay()
        {
            _navigationCoordinator.NavigateToQuickSelectorPage();
        }
    }
}
