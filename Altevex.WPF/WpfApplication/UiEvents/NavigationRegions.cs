using Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Navigation;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Region names the view models navigate directly; the application's main regions are in
    /// AppRegions.
    /// </summary>
    public static class NavigationRegions
    {
        public const string MacroEditorMainRegion = MacroEditorRegions.MacroEditorRegion;
    }
}
