/*
 * Backs the macro editor overlay. Prism calls OnNavigatedTo, which records the target view name
 * from the parameters and builds a new tab-bar model. The view's loaded command then shows that
 * target in the inner main region and highlights the matching tab. Going back publishes a closed
 * event first, then asks the coordinator to leave the overlay, so listeners hear of the close
 * before the overlay goes away.
 */
using System.Linq;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros
{
    public class MacroEditorOverlayViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// View name for the main region; OnNavigatedTo overwrites it only when parameters are
        /// passed, so otherwise the earlier value stays.
        /// </summary>
        private string _navigationTarget;
        
        #region Constructors

        /// <summary>
        /// Presets the target but leaves the services and both commands unset.
        /// </summary>
        public MacroEditorOverlayViewModel()
        {
            _navigationTarget = "MacroEditor";
        }

        public MacroEditorOverlayViewModel(INavigationCoordinator navigationCoordinator, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _navigationCoordinator = navigationCoordinator;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            
            GoBackCommand = new DelegateCommand(GoBack);
            LoadedCommand = new DelegateCommand(Loaded);
        }

        #endregion
        
        #region Prism
        
        private DelegateCommand _goBackCommand;

        public DelegateCommand GoBackCommand
        {
            get => _goBackCommand;
            set => SetProperty(ref _goBackCommand, value);
        }
        
        private MacroEditorNavigationControlModel _macroEditorNavigationControlModel;

        public MacroEditorNavigationControlModel MacroEditorNavigationControlModel
        {
            get => _macroEditorNavigationControlModel;
            set => SetProperty(ref _macroEditorNavigationControlModel, value);
        }

        private DelegateCommand _loadedCommand;

        public DelegateCommand LoadedCommand
        {
            get => _loadedCommand;
            set => SetProperty(ref _loadedCommand, value);
        }

        #endregion
            
        #region Methods
            
        /// <summary>
        /// Needs OnNavigatedTo to have run first, because it reads the tab model that method
        /// creates. A target of "MacroEditor" selects the second tab (index 1) and any other value
        /// selects the first, so NavigationTabs must hold at least two entries.
        /// </summary>
        private void Loaded()
        {
            _regionManager.RequestNavigate("MacroEditorMainRegion", _navigationTarget);
            
            if (_navigationTarget == "MacroEditor")
            {
                MacroEditorNavigationControlModel.SetActiveTab(MacroEditorNavigationControlModel.NavigationTabs[1]);
                return;
            }
            
            MacroEditorNavigationControlModel.SetActiveTab(MacroEditorNavigationControlModel.NavigationTabs[0]);
        }

        private void GoBack()
        {
            _eventAggregator.GetEvent<MacroOverlayClosedEvent>().Publish();
            _navigationCoordinator.NavigateAwayFromOverlay();
        }
        
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.Any())
            {
                _navigationTarget = navigationContext.Parameters.GetValue<string>("MacroEditorNavigationTarget ");
            }
            
            // Each navigation here builds a new tab model, replacing the old one and notifying
            // bindings through SetProperty.
            MacroEditorNavigationControlModel =
                new MacroEditorNavigationControlModel(_regionManager, "MacroEditor");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this one instance for every request to the view, so
            // OnNavigatedTo runs again on it rather than on a new instance.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion
    }
}
