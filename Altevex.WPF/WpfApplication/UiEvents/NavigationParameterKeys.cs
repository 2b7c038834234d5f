using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Navigation;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Keys of the navigation parameters; each must equal the key the target page reads.
    /// </summary>
    public static class NavigationParameterKeys
    {
        /// <summary>
        /// The record groups of a macro to copy into the editor.
        /// </summary>
        public const string DuplicateMacroRecordGroupListParameter = MacroEditorParameterKeys.EditorParameter;

        public const string SelectedDeviceConfiguration = "SelectedDeviceConfiguration";

        public const string DeviceTabConfigurationParameter = "DeviceTabConfigurationParameter";

        public const string ProfileOperatorConfigurationParameter = "ProfileOperatorConfigurationParameter";

        /// <summary>
        /// The trailing space is part of the key the macro overlay reads.
        /// </summary>
        public const string MacroEditorNavigationTarget = "MacroEditorNavigationTarget ";

        public const string UpdateOverviewPageModelParameter = "UpdateOverviewPageModelParameter";

        public const string UpdateOverviewStepModelParameter = "UpdateOverviewStepModelParameter";

        /// <summary>
        /// The scene the AIMO catalogue shows.
        /// </summary>
        public const string AimoScene = "AimoScene";
    }
}
