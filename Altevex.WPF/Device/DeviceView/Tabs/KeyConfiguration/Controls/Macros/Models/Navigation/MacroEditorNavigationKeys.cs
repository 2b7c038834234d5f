/*
 * Two string constants, "MacroEditor" and "MyMacros", give callers one shared spelling for these
 * keys.
 */
namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Navigation
{
    public class MacroEditorNavigationKeys
    {
        public const string Editor = "MacroEditor";
        
        public const string MyMacros = "MyMacros";
    }
}
