/*
 * Turns the application's navigation requests into Prism region navigation, each method naming a
 * target region and a page name taken from NavigationPages or from its caller. Where the target
 * page needs data, the method wraps one object under a fixed key in NavigationParameters, and the
 * page reads it back under that same key when navigated to. The methods keep no state beyond the
 * injected region manager, so no order of calls is required between them.
 */
using System;
using Altevex.AltevexApplication.Models;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Regions;

namespace Altevex.WPF.WpfApplication.Navigation
{
    /// <summary>
    /// Carries out the navigation requests of the view models and workflows through the region
    /// manager: overlays go to the overlay region, the device page replaces the stage in the main
    /// and navigation bar regions, and tabs and update steps go to the regions of their pages.
    /// </summary>
    public class NavigationCoordinator : INavigationCoordinator
    {
        private readonly IRegionManager _regionManager;

        public NavigationCoordinator(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void NavigateAwayFromOverlay()
        {
            // Leaving an overlay means navigating the overlay region to the empty page rather than
            // removing the current view; every overlay opened by the methods below is closed this
            // way.
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.EmptyPage);
        }

        public void NavigateToUpdateOverviewPage(UpdateOverviewPageModel updateOverviewPageModel)
        {
            var parameters = new NavigationParameters();
            // The overview page reads its model back under this key, so the key used here and the
            // one the page reads must stay the same.
            parameters.Add(NavigationParameterKeys.UpdateOverviewPageModelParameter, updateOverviewPageModel);
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.UpdateOverviewPage, parameters);
        }

        public void NavigateToUpdateOverviewStep(string navigationKey, UpdateOverviewStepModel stepModel)
        {
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameterKeys.UpdateOverviewStepModelParameter, stepModel);
            // The step goes into a region of its own, under a page name chosen by the caller
            // rather than one from NavigationPages, and carries the step model under a key
            // different from the page's.
            _regionManager.RequestNavigate(AppRegions.UpdateOverviewStepView, navigationKey, parameters);
        }

        public void NavigateToProfileOperatorPage(string profileName)
        {
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameterKeys.ProfileOperatorConfigurationParameter, profileName);
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.ProfileOperatorPage, parameters);
        }

        public void NavigateToMacroEditorPage(string navigationTarget)
        {
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameterKeys.MacroEditorNavigationTarget, navigationTarget);
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.MacroEditorOverlay, parameters);
        }

        public void NavigateToGlobalSettingsTab(string tabNavigationKey)
        {
            // Tab switches carry no parameters; the key is passed straight through as the tab
            // page's registered name.
            _regionManager.RequestNavigate(AppRegions.GlobalSettingsTabView, tabNavigationKey);
        }

        public void NavigateToQuickSelectorPage()
        {
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.QuickSelector);
        }

        /// <summary>
        /// The page and its navigation bar both read the configuration; the device id is the
        /// configuration's own, so it is not passed separately.
        /// </summary>
        public void NavigateToDeviceConfiguration(Guid deviceId, DeviceConfigurationUiModel deviceConfiguration)
        {
            var parameters = new NavigationParameters();
            // One parameters object serves both requests, so the page and its navigation bar
            // receive the same configuration instance under the same key.
            parameters.Add(NavigationParameterKeys.SelectedDeviceConfiguration, deviceConfiguration);
            _regionManager.RequestNavigate(AppRegions.Main, NavigationPages.DeviceConfigurationPage, parameters);
            _regionManager.RequestNavigate(AppRegions.Navigation, NavigationPages.DeviceConfigurationNavigationBar, parameters);
        }

        public void NavigateToDeviceConfigurationTab(string tabNavigationKey, DeviceConfigurationUiModel deviceConfiguration)
        {
            var parameters = new NavigationParameters();
            // Tabs read the configuration under a key of their own, not the
            // SelectedDeviceConfiguration key that the page and its bar read.
            parameters.Add(NavigationParameterKeys.DeviceTabConfigurationParameter, deviceConfiguration);
            _regionManager.RequestNavigate(AppRegions.DeviceConfigView, tabNavigationKey, parameters);
        }

        public void NavigateBackFromDeviceConfigurationView()
        {
            // Undoes NavigateToDeviceConfiguration in both regions it changed; doing only one of
            // the two would leave the device bar beside the stage, or the stage bar beside the
            // device page.
            _regionManager.RequestNavigate(AppRegions.Main, NavigationPages.StageDisplay);
            _regionManager.RequestNavigate(AppRegions.Navigation, NavigationPages.StageNavigation);
        }

        public void NavigateToGlobalSettingsPage()
        {
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.GlobalSettingsPage);
        }

        public void NavigateToAimoCataloguePage(AimoSceneModel aimoScene)
        {
            var parameters = new NavigationParameters();
            parameters.Add(NavigationParameterKeys.AimoScene, aimoScene);
            _regionManager.RequestNavigate(AppRegions.Overlay, NavigationPages.AimoCataloguePage, parameters);
        }
    }
}
