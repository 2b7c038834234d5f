using System;
using Altevex.AltevexApplication.Models;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;

namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// Moves the application's regions between pages, so view models and workflows name the page
    /// they want and never the regions or navigation parameters behind it.
    /// </summary>
    public interface INavigationCoordinator
    {
        /// <summary>
        /// Closes whatever page the overlay shows.
        /// </summary>
        void NavigateAwayFromOverlay();

        /// <summary>
        /// Opens the update overlay with the given page model; the page shows its steps itself.
        /// </summary>
        void NavigateToUpdateOverviewPage(UpdateOverviewPageModel updateOverviewPageModel);

        /// <summary>
        /// Shows one step of the update overlay; the navigation key names the step's view.
        /// </summary>
        void NavigateToUpdateOverviewStep(string navigationKey, UpdateOverviewStepModel stepModel);

        void NavigateToProfileOperatorPage(string profileName);

        /// <summary>
        /// Opens the macro overlay on the given editor page ("MacroEditor" or "MyMacros").
        /// </summary>
        void NavigateToMacroEditorPage(string navigationTarget);

        void NavigateToGlobalSettingsTab(string tabNavigationKey);

        void NavigateToQuickSelectorPage();

        /// <summary>
        /// Leaves the stage for the configuration page of one device.
        /// </summary>
        void NavigateToDeviceConfiguration(Guid deviceId, DeviceConfigurationUiModel deviceConfiguration);

        /// <summary>
        /// Shows one tab of the device configuration page; the navigation key names the tab's view.
        /// </summary>
        void NavigateToDeviceConfigurationTab(string tabNavigationKey, DeviceConfigurationUiModel deviceConfiguration);

        /// <summary>
        /// Returns from the device configuration page to the stage.
        /// </summary>
        void NavigateBackFromDeviceConfigurationView();

        /// <summary>
        /// Opens the global settings page in the overlay; its back command closes the overlay.
        /// </summary>
        void NavigateToGlobalSettingsPage();

        /// <summary>
        /// Opens the AIMO catalogue overlay on the given scene.
        /// </summary>
        void NavigateToAimoCataloguePage(AimoSceneModel aimoScene);
    }
}
