/*
 * One string constant, "EditorParameter", gives callers a single shared spelling for this key.
 */
namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Navigation
{
    public class MacroEditorParameterKeys
    {
        public const string EditorParameter = "EditorParameter";
    }
}
