/*
 * String names of the application's regions. Some are built from nameof plus a suffix, and others
 * are written out literally.
 */
namespace Altevex.WPF.WpfApplication.Navigation
{
    public static class AppRegions
    {
        /// <summary>
        /// nameof yields "Main", so the value is "MainRegion".
        /// </summary>
        public const string Main = nameof(Main) + "Region";

        public const string DeviceConfigView = "DeviceConfigurationViewRegion";

        public const string Overlay = nameof(Overlay) + "Region";

        /// <summary>
        /// Evaluates to "NavigationBarRegion", not "NavigationRegion".
        /// </summary>
        public const string Navigation = nameof(Navigation) + "BarRegion";

        public const string NotificationBar = "NotificationBarRegion";

        public const string Device = nameof(Device) + "Region";

        public const string GlobalSettingsTabView = "GlobalSettingsTabViewRegion";

        public const string UpdateOverviewStepView = "UpdateOverviewStepRegion";
    }
}
