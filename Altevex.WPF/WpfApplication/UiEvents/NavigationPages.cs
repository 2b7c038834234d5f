/*
 * Gives NavigationCoordinator and the page registrations one spelling for each page name. The two
 * macro entries reuse the macro editor's own navigation keys instead of literals of their own.
 */
using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Navigation;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Names the pages are registered for navigation under; a name that differs from the
    /// registration does not navigate.
    /// </summary>
    public static class NavigationPages
    {
        /// <summary>
        /// These two are aliases, so they always equal the macro editor's keys, even if those keys
        /// change.
        /// </summary>
        public const string MacroEditor = MacroEditorNavigationKeys.Editor;

        public const string MyMacros = MacroEditorNavigationKeys.MyMacros;

        public const string StageDisplay = "StageDisplay";

        public const string StageNavigation = "StageNavigation";

        public const string EmptyPage = "EmptyPage";

        public const string QuickSelector = "QuickSelector";

        public const string ProfileOperatorPage = "ProfileOperatorPage";

        public const string MacroEditorOverlay = "MacroEditorOverlay";

        public const string UpdateOverviewPage = "UpdateOverviewPage";

        public const string DeviceConfigurationPage = "DeviceConfigurationPage";

        public const string DeviceConfigurationNavigationBar = "DeviceConfigurationNavigationBar";

        public const string GlobalSettingsPage = "GlobalSettingsPage";

        public const string AimoCataloguePage = "AimoCataloguePage";
    }
}
