/*
 * One string constant, "MacroEditorMainRegion", is shared so that callers spell the name
 * identically.
 */
namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Navigation
{
    public class MacroEditorRegions
    {
        public const string MacroEditorRegion = "MacroEditorMainRegion";
    }
}
