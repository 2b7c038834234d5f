/*
 * Registers the application's views with the Prism container so that region navigation can create
 * them by name, together with the popup notification dialog and the window that hosts it. Calls
 * without a string register a view under its class name, and calls with a string register it under
 * that key, so navigation requests must use exactly these keys. The method only adds registrations
 * and keeps no state. It must run while the container registry is being populated, before any
 * navigation asks for one of these views.
 */
using Altevex.WPF.Device;
using Altevex.WPF.Device.DeviceView;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings;
using Altevex.WPF.Device.DeviceView.Tabs.EQSettings;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros;
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Pages;
using Altevex.WPF.Device.DeviceView.Tabs.LightSettings;
using Altevex.WPF.Device.ProfileOperator;
using Altevex.WPF.Device.QuickSelector;
using Altevex.WPF.Device.Stage;
using Altevex.WPF.GlobalPages;
using Altevex.WPF.GlobalPages.AimoCatalogue;
using Altevex.WPF.GlobalPages.DriverInstallation;
using Altevex.WPF.GlobalPages.DriverInstallation.Steps;
using Altevex.WPF.GlobalPages.GlobalSettings;
using Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Contact;
using Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Help;
using Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Preferences;
using Altevex.WPF.GlobalPages.Notification;
using Altevex.WPF.Wpf3d;
using Prism.Ioc;

namespace Altevex.WPF.WpfApplication.ApplicationConfiguration
{
    internal static class PrismRegistrations
    {
        internal static void RegisterPagesForNavigation(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<StageDisplay>();
            // The key differs from the class name, so navigation must request "StageNavigation"
            // and not StageDisplayNavigationBar.
            containerRegistry.RegisterForNavigation<StageDisplayNavigationBar>("StageNavigation");
            containerRegistry.RegisterForNavigation<QuickSelectorPage>("QuickSelector");
            containerRegistry.RegisterForNavigation<DeviceConfigurationPage>();
            containerRegistry.RegisterForNavigation<GlobalSettingsPage>();
            containerRegistry.RegisterForNavigation<MacroEditorOverlay>();
            containerRegistry.RegisterForNavigation<AimoCataloguePage>();
            // RegisterDialog pairs the dialog view with its view model for the dialog service,
            // keyed by the view's class name. RegisterDialogWindow below sets
            // PopupNotificationWindow as the window that dialogs are shown in.
            containerRegistry.RegisterDialog<PopupNotificationDialog, PopupNotificationDialogViewModel>();
            containerRegistry.RegisterDialogWindow<PopupNotificationWindow>();
            containerRegistry.RegisterForNavigation<DebugPage>();
            // The explicit key equals the class name, so this registration behaves like the
            // keyless form.
            containerRegistry.RegisterForNavigation<Wpf3DControl>("Wpf3DControl");
            containerRegistry.RegisterForNavigation<DeviceSettingsConfigurationTab>("DeviceSettingsConfigurationTab");
            containerRegistry.RegisterForNavigation<DeviceKeysConfigurationTab>("DeviceKeysConfigurationTab");
            containerRegistry.RegisterForNavigation<DeviceLightingConfigurationTab>("DeviceLightingConfigurationTab");
            containerRegistry.RegisterForNavigation<DeviceEQConfigurationTab>("DeviceEQConfigurationTab");
            containerRegistry.RegisterForNavigation<GlobalSettingsPreferencesTab>("GlobalSettingsPreferencesTab");
            containerRegistry.RegisterForNavigation<GlobalSettingsHelpTab>("GlobalSettingsHelpTab");
            containerRegistry.RegisterForNavigation<GlobalSettingsContactTab>("GlobalSettingsContactTab");
            // The key adds a GlobalSettings prefix to the class name, so navigating by the class
            // name alone will not find this tab.
            containerRegistry.RegisterForNavigation<ThankYouMessageTab>("GlobalSettingsThankYouMessageTab");
            containerRegistry.RegisterForNavigation<ProfileOperatorPage>("ProfileOperatorPage");
            containerRegistry.RegisterForNavigation<EmptyPage>();
            containerRegistry.RegisterForNavigation<DeviceConfigurationNavigationBar>();
            containerRegistry.RegisterForNavigation<NotificationBar>();
            containerRegistry.RegisterForNavigation<UpdateOverviewPage>("UpdateOverviewPage");
            // The update step keys swap word order, so UpdateOverviewDownloadStep is reached as
            // "UpdateOverviewStepDownload". The last two keys drop the Step suffix entirely.
            containerRegistry.RegisterForNavigation<UpdateOverviewDownloadStep>("UpdateOverviewStepDownload");
            containerRegistry.RegisterForNavigation<UpdateOverviewInstallStep>("UpdateOverviewStepInstall");
            containerRegistry.RegisterForNavigation<UpdateOverviewResultStep>("UpdateOverviewStepResult");
            containerRegistry.RegisterForNavigation<UpdateOverviewUpdateRequiredStep>("UpdateOverviewStepUpdateRequired");
            containerRegistry.RegisterForNavigation<UpdateOverviewActionNeededStep>("UpdateOverviewActionNeeded");
            containerRegistry.RegisterForNavigation<UpdateOverviewPreparingStep>("UpdateOverviewPreparing");
            containerRegistry.RegisterForNavigation<MacroEditor>("MacroEditor");
            containerRegistry.RegisterForNavigation<MyMacros>("MyMacros");
        }
    }
}
